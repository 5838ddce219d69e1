/*
 * Entity Framework Core context for the plugin host database. It exposes a set for each entity and
 * maps each one to its singular table, with ID-style column names, lengths, required flags and
 * foreign keys. When no options are passed in, OnConfiguring falls back to a built-in SQL Server
 * connection.
 */
using Microsoft.EntityFrameworkCore;

namespace EVBERO.PluginHost.Logic.OT.Models
{
    public class PluginHostContext : DbContext
    {
        /// <summary>
        /// With no options, the connection comes from the fallback in OnConfiguring.
        /// </summary>
        public PluginHostContext()
        {
        }

        /// <summary>
        /// Options supplied here mark the builder as configured, so OnConfiguring skips its
        /// fallback.
        /// </summary>
        public PluginHostContext(DbContextOptions<PluginHostContext> options)
            : base(options)
        {
        }

        public virtual DbSet<ErrorLog> ErrorLogs { get; set; }
        public virtual DbSet<Plugin> Plugins { get; set; }
        public virtual DbSet<PluginType> PluginTypes { get; set; }
        public virtual DbSet<Process> Processes { get; set; }
        public virtual DbSet<ProcessAdapter> ProcessAdapters { get; set; }
        public virtual DbSet<Task> Tasks { get; set; }
        public virtual DbSet<TaskStatus> TaskStatuses { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The fallback applies only when no provider was set earlier, for example through the
            // options constructor.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(@"Data Source=sqlhost.example;Initial Catalog=PluginHost;Integrated Security=True");
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ErrorLog>(entity =>
            {
                entity.ToTable("ErrorLog");

                entity.Property(e => e.Id).HasColumnName("ID");

                entity.Property(e => e.Channel).HasMaxLength(20);

                // Stored as SQL datetime, which rounds the time to about 1/300 of a second.
                entity.Property(e => e.DateTime).HasColumnType("datetime");

                entity.Property(e => e.ErrorDescription).IsRequired();

                // IsUnicode(false) stores the text as varchar, so characters outside the column's
                // code page may not survive a round trip.
                entity.Property(e => e.ErrorType)
                    .IsRequired()
                    .IsUnicode(false);

                entity.Property(e => e.ExtraDetails)
                    .IsRequired()
                    .IsUnicode(false);

                entity.Property(e => e.Server).HasMaxLength(50);

                entity.Property(e => e.Source)
                    .IsRequired()
                    .HasMaxLength(400)
                    .IsUnicode(false);

                entity.Property(e => e.TracerReferenceCode)
                    .HasMaxLength(50)
                    .IsUnicode(false);
            });

            modelBuilder.Entity<Plugin>(entity =>
            {
                entity.ToTable("Plugin");

                entity.Property(e => e.Id).HasColumnName("ID");

                entity.Property(e => e.ClassName)
                    .IsRequired()
                    .HasMaxLength(255);

                entity.Property(e => e.Name)
                    .IsRequired()
                    .HasMaxLength(255);

                entity.Property(e => e.Path)
                    .IsRequired()
                    .HasMaxLength(255);

                entity.Property(e => e.TypeId).HasColumnName("TypeID");

                // ClientSetNull adds no database cascade. On delete, EF sets TypeId to null only
                // on tracked dependents, and plugin rows that are not tracked are left to the
                // database constraint.
                entity.HasOne(d => d.Type)
                    .WithMany(p => p.Plugins)
                    .HasForeignKey(d => d.TypeId)
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_Plugin_PluginType");
            });

            modelBuilder.Entity<PluginType>(entity =>
            {
                entity.ToTable("PluginType");

                entity.Property(e => e.Id).HasColumnName("ID");

                entity.Property(e => e.Name)
                    .IsRequired()
                    .HasMaxLength(50);
            });

            modelBuilder.Entity<Process>(entity =>
            {
                entity.ToTable("Process");

                // ValueGeneratedNever means process Ids are not generated by the database, so each
                // insert must supply its own Id.
                entity.Property(e => e.Id)
                    .HasColumnName("ID")
                    .ValueGeneratedNever();

                entity.Property(e => e.Name)
                    .IsRequired()
                    .HasMaxLength(50);
            });

            modelBuilder.Entity<ProcessAdapter>(entity =>
            {
                // Keyless, so EF does not track ProcessAdapter rows and cannot insert, update or
                // delete them through this context; they can only be queried.
                entity.HasNoKey();

                entity.ToTable("ProcessAdapter");

                entity.Property(e => e.Id)
                    .HasColumnName("ID")
                    .ValueGeneratedOnAdd();

                entity.Property(e => e.PluginId).HasColumnName("PluginID");

                entity.Property(e => e.ProcessId).HasColumnName("ProcessID");

                // WithMany() has no inverse collection, so Plugin and Process have no navigation
                // back to their adapters.
                entity.HasOne(d => d.Plugin)
                    .WithMany()
                    .HasForeignKey(d => d.PluginId)
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_ProcessAdapter_Plugin");

                entity.HasOne(d => d.Process)
                    .WithMany()
                    .HasForeignKey(d => d.ProcessId)
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_ProcessAdapter_Process");
            });

            modelBuilder.Entity<Task>(entity =>
            {
                entity.ToTable("Task");

                entity.Property(e => e.Id).HasColumnName("ID");

                // The SQL default applies only when CreationDate still holds DateTime's default
                // value on insert; any other value is sent as given.
                entity.Property(e => e.CreationDate)
                    .HasColumnType("datetime")
                    .HasDefaultValueSql("(getdate())");

                entity.Property(e => e.GroupId).HasColumnName("GroupID");

                entity.Property(e => e.LastRunDate).HasColumnType("datetime");

                entity.Property(e => e.ProcessId).HasColumnName("ProcessID");

                entity.Property(e => e.RunDateTime).HasColumnType("datetime");

                entity.Property(e => e.StatusId).HasColumnName("StatusID");

                // Paired with Process.Tasks, so a loaded process can list its tasks.
                entity.HasOne(d => d.Process)
                    .WithMany(p => p.Tasks)
                    .HasForeignKey(d => d.ProcessId)
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_Task_Process");

                entity.HasOne(d => d.Status)
                    .WithMany(p => p.Tasks)
                    .HasForeignKey(d => d.StatusId)
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_Task_TaskStatus");
            });

            modelBuilder.Entity<TaskStatus>(entity =>
            {
                entity.ToTable("TaskStatus");

                // Status Ids are not generated by the database and must be given explicitly, like
                // Process Ids.
                entity.Property(e => e.Id)
                    .HasColumnName("ID")
                    .ValueGeneratedNever();

                // Status names are limited to 15 characters.
                entity.Property(e => e.Name)
                    .IsRequired()
                    .HasMaxLength(15);
            });
        }
    }
}

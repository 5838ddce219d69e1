/*
 * Seeds the model with fixed reference rows through HasData, so these rows reach the database
 * through migrations rather than through SaveChanges. Status-like lookup tables get one row per
 * member of their enum, with the member's value as the key and its name as Name. Fixed rows cover
 * two languages, each dump type with a matching dump trial, six calculation specifications that
 * pair each history kind with a plugin class, assembly and base query, three event types, and nine
 * system configuration values. CommissionContext.OnModelCreating calls Seed as its sole step.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;
using EVBERO.CommissionEngine.Domain.OT.Data;

namespace EVBERO.CommissionEngine.Persistence.OT
{
    public static class ModelBuilderExtensions
    {
        public static void Seed(this ModelBuilder modelBuilder)
        {
            // A fixed timestamp, not DateTime.Now, keeps the seeded values the same on every model
            // build; EF compares seed data between migrations, so a changing value would show up
            // as a data change each time.
            DateTime now = DateTime.Parse("2022-01-01");
            // GetParent resolves the relative name against the current working directory and
            // returns that directory, so source is the working directory's parent: a working
            // directory of /app/api gives /app. The named folder need not exist.
            var source = Directory.GetParent("CommissionEngine-SalesPoint")!.Parent;
            // This full path becomes the BasePath of every calculation-specification row below, so
            // the seeded paths depend on where the model is built.
            var partnerName = source?.FullName ?? Directory.GetParent("CommissionEngine-SalesPoint")!.Parent!.FullName;
            // The enum member's numeric value becomes the primary key and its name the Name, so
            // adding a member adds a seed row and renumbering one changes an existing key; the
            // status and cycle-type loops follow the same pattern.
            foreach (FrequencyEnum frequency in Enum.GetValues(typeof(FrequencyEnum)))
            {
                modelBuilder.Entity<Frequency>().HasData(new Frequency()
                {
                    ID = (long)frequency,
                    Name = frequency.ToString(),
                    CreatedAt = now,
                    CreatedBy = CreatedByEnum.Seed.ToString()
                });
            }

            foreach (StatusEnum status in Enum.GetValues(typeof(StatusEnum)))
            {
                modelBuilder.Entity<Status>().HasData(new Status()
                {
                    ID = (long)status,
                    Name = status.ToString(),
                    CreatedAt = now,
                    CreatedBy = CreatedByEnum.Seed.ToString()
                });
            }

            foreach (CycleTypeEnum cycleType in Enum.GetValues(typeof(CycleTypeEnum)))
            {
                modelBuilder.Entity<CycleType>().HasData(new CycleType()
                {
                    ID = (long)cycleType,
                    Name = cycleType.ToString(),
                    CreatedAt = now,
                    CreatedBy = CreatedByEnum.Seed.ToString()
                });
            }

            // Payment statuses are the last enum-driven lookup; their keys are the
            // PaymentStatusEnum values cast to long, as in the three loops above.
            foreach (PaymentStatusEnum paymentStatus in Enum.GetValues(typeof(PaymentStatusEnum)))
            {
                modelBuilder.Entity<PaymentStatus>().HasData(new PaymentStatus()
                {
                    ID = (long)paymentStatus,
                    Name = paymentStatus.ToString(),
                    CreatedAt = now,
                    CreatedBy = CreatedByEnum.Seed.ToString()
                });
            }

            // Language keys are fixed at 1 and 2 here rather than taken from an enum.
            modelBuilder.Entity<Language>().HasData(new Language()
            {
                ID = 1,
                Name = "English",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString()
            }, new Language()
            {
                ID = 2,
                Name = "Arabic",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString()
            });

            // Each dump type gets a DumpTypes row and a DumpTrials row with the same key, and the
            // trial's DumpTypeID points back to that type: a member with value 3 yields DumpTypes
            // 3 and DumpTrials 3 with DumpTypeID 3. Neither row sets CreatedAt or CreatedBy.
            foreach (DumpType dumpType in Enum.GetValues(typeof(DumpType)))
            {
                modelBuilder.Entity<DumpTypes>().HasData(new DumpTypes()
                {
                    ID = (int)dumpType,
                    Type = dumpType.ToString()
                });

                // TargetDate is fixed like the other seed timestamps, so every trial starts from
                // the same date on each build.
                modelBuilder.Entity<DumpTrials>().HasData(new DumpTrials()
                {
                    ID = (int)dumpType,
                    DumpTypeID = (int)dumpType,
                    TargetDate = DateTime.Parse("2022-01-01")
                });
            }


            // Rows 3, 4 and 5 cover payment, order and upgrade history; 6, 7 and 8 reuse the same
            // SchemaHandlerType and BaseQuery with their own ClassName and an AssemblyPath under a
            // Debug net6.0 build folder. In each query, {0} qualifies the selected columns, the
            // join requires {1} to be non-null and equal to MasterDatumID on both tables, and {5}
            // adds a further condition. The double-quoted identifiers stop PostgreSQL from folding
            // the mixed-case names to lower case.
            modelBuilder.Entity<SchemaCalculationSpecification>().HasData(new SchemaCalculationSpecification()
            {
                ID = 3,
                Name = "Payment History",
                SchemaHandlerType = "PaymentHistory",
                BaseQuery = "Select Distinct {0}.* From \"PaymentHistories\" PHC  Inner Join \"AchievedEvent\" AE on PHC.\"MasterDatumID\" = AE.\"MasterDatumID\" and (({1} is not null and PHC.\"MasterDatumID\" = {1} and AE.\"MasterDatumID\" ={1})) and {5};",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString(),
                ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.PaymentSchemaHandler.Plugin",
                BasePath = partnerName.Replace("\\","/"),
                AssemblyPath = "/EVBERO.CommissionEngine.Plugins.Calculator.PaymentSchemaHandler./bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.PaymentSchemaHandler.dll"
            }, new SchemaCalculationSpecification()
            {
                ID = 4,
                Name = "Order History",
                SchemaHandlerType = "OrderHistory",
                BaseQuery = "Select Distinct {0}.* From \"OrderHistories\" OHC  Inner Join \"AchievedEvent\" AE on OHC.\"MasterDatumID\" = AE.\"MasterDatumID\" and (({1} is not null and OHC.\"MasterDatumID\" = {1} and AE.\"MasterDatumID\" ={1})) and {5};",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString(),
                ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.OrderHistoryCommissionSchemaHandler.Plugin",
                BasePath = partnerName.Replace("\\", "/"),
                AssemblyPath = "/EVBERO.CommissionEngine.Plugins.Calculator.OrderSchemaHandler./bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.OrderSchemaHandler.dll"
            }, new SchemaCalculationSpecification()
            {
                ID = 5,
                Name = "Upgrade History",
                SchemaHandlerType = "UpgradeHistory",
                BaseQuery = "Select Distinct {0}.* From \"UpgradeHistories\" UHC  Inner Join \"AchievedEvent\" AE on UHC.\"MasterDatumID\" = AE.\"MasterDatumID\" and (({1} is not null and UHC.\"MasterDatumID\" = {1} and AE.\"MasterDatumID\" ={1})) and {5};",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString(),
                ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.UpgradeHistoryCommissionSchemaHandler.Plugin",
                BasePath = partnerName.Replace("\\", "/"),
                AssemblyPath = "/EVBERO.CommissionEngine.Plugins.Calculator.UpgradeSchemaHandler./bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.UpgradeSchemaHandler.dll"
            }, new SchemaCalculationSpecification()
            {
                ID = 6,
                Name = "Scheduled Payment History",
                SchemaHandlerType = "PaymentHistory",
                BaseQuery = "Select Distinct {0}.* From \"PaymentHistories\" PHC  Inner Join \"AchievedEvent\" AE on PHC.\"MasterDatumID\" = AE.\"MasterDatumID\" and (({1} is not null and PHC.\"MasterDatumID\" = {1} and AE.\"MasterDatumID\" ={1})) and {5};",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString(),
                ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.ScheduledPaymentSchemaHandler.Plugin",
                BasePath = partnerName.Replace("\\", "/"),
                AssemblyPath = "/EVBERO.CommissionEngine.Plugins.Calculator.ScheduledPaymentSchemaHandler./bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.ScheduledPaymentSchemaHandler.dll"
            }, new SchemaCalculationSpecification()
            {
                ID = 7,
                Name = "Scheduled Order History",
                SchemaHandlerType = "OrderHistory",
                BaseQuery = "Select Distinct {0}.* From \"OrderHistories\" OHC  Inner Join \"AchievedEvent\" AE on OHC.\"MasterDatumID\" = AE.\"MasterDatumID\" and (({1} is not null and OHC.\"MasterDatumID\" = {1} and AE.\"MasterDatumID\" ={1})) and {5};",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString(),
                ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.ScheduledOrderSchemaHandler.Plugin",
                BasePath = partnerName.Replace("\\", "/"),
                AssemblyPath = "/EVBERO.CommissionEngine.Plugins.Calculator.ScheduledOrderSchemaHandler./bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.ScheduledOrderSchemaHandler.dll"
            }, new SchemaCalculationSpecification()
            {
                ID = 8,
                Name = "Scheduled Upgrade History",
                SchemaHandlerType = "UpgradeHistory",
                BaseQuery = "Select Distinct {0}.* From \"UpgradeHistories\" UHC  Inner Join \"AchievedEvent\" AE on UHC.\"MasterDatumID\" = AE.\"MasterDatumID\" and (({1} is not null and UHC.\"MasterDatumID\" = {1} and AE.\"MasterDatumID\" ={1})) and {5};",
                CreatedAt = now,
                CreatedBy = CreatedByEnum.Seed.ToString(),
                ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.ScheduledUpgradeSchemaHandler.Plugin",
                BasePath = partnerName.Replace("\\", "/"),
                AssemblyPath = "/EVBERO.CommissionEngine.Plugins.Calculator.ScheduledUpgradeSchemaHandler./bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.ScheduledUpgradeSchemaHandler.dll"
            });

            // Three event types, 6 to 8, whose codes PHC, OHC and UHC are the same as the table
            // aliases in the payment, order and upgrade base queries; all three are active and not
            // dynamic.
            modelBuilder.Entity<EventType>().HasData(
				new EventType
				{
					ID = 6,
					Name = "Payment History",
					Code = "PHC",
                    IsActive = true,
                    IsDynamicEvent = false,
                    CreatedAt = now,
                    CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new EventType
				{
                    ID = 7,
                    Name = "Order History",
                    Code = "OHC",
                    IsActive = true,
                    IsDynamicEvent = false,
                    CreatedAt = now,
                    CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new EventType
				{
					ID = 8,
					Name = "Upgrade History",
					Code = "UHC",
					IsActive = true,
					IsDynamicEvent = false,
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				}
			);

			// Nine configuration rows with keys 1 to 9. Each Key is an enum member's name, so
			// renaming a member changes the stored key. Each Value is text, numbers included, that
			// readers must parse themselves. Five of the rows hold absolute Windows file paths to
			// integration text files.
			modelBuilder.Entity<SystemConfiguration>().HasData(
				new SystemConfiguration
				{
					ID=1,
					Key = SystemConfigurationEnums.MinTimeBetweenReloads.ToString(),
					Value = "27000000000",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 2,
					Key = SystemConfigurationEnums.BufferOptOut.ToString(),
					Value = "100",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 3,
					Key = SystemConfigurationEnums.OperatorPrefix.ToString(),
					Value = "Ooredoo",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 4,
					Key = SystemConfigurationEnums.CountryCode.ToString(),
					Value = "968",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 5,
					Key = SystemConfigurationEnums.CreditCommissionPath.ToString(),
					Value = @"C:\Integration\CreditCommissionByEReload.txt",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 6,
					Key = SystemConfigurationEnums.SendSMSPath.ToString(),
					Value = @"C:\Integration\SendSMS.txt",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 7,
					Key = SystemConfigurationEnums.RemovePointsPath.ToString(),
					Value = @"C:\Integration\RemovePoints.txt",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 8,
					Key = SystemConfigurationEnums.AddPointsPath.ToString(),
					Value = @"C:\Integration\AddPoints.txt",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				},
				new SystemConfiguration
				{
					ID = 9,
					Key = SystemConfigurationEnums.AdjustAccountBalancePGWPath.ToString(),
					Value = @"C:\Integration\AdjustAccountBalancePGW.txt",
					CreatedAt = now,
					CreatedBy = CreatedByEnum.Seed.ToString()
				});
        }
    }
}

/*
 * Exercises the unit of work and its repositories against the shared fixture database: seeds and
 * report functions, cycle loading, report filtering, batch upsert, audited saves and log
 * reclaiming. Rows are never removed between tests, so the tests that read lists back mark their
 * own rows (RPT-, UP-, request 77) and filter on that mark.
 */
using EFCore.BulkExtensions;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Xunit;

namespace EVBERO.Persistence.Tests
{
    [Collection("db")]
    public class PersistenceTests
    {
        readonly PersistenceFixture fx;
        public PersistenceTests(PersistenceFixture fx) => this.fx = fx;

        [Fact]
        public async Task Registration_creates_schema_seeds_and_report_functions()
        {
            using var scope = fx.Scope(out var uow);
            var specs = await uow.SchemaCalculationSpecifications.ListAllAsync();
            // Specification 1 points into the core calculator assembly and 6 names a plug-in
            // class; two languages are seeded.
            Assert.Contains(specs, s => s.ID == 1 && s.ClassName.EndsWith(".InstantActivationCommissionSchemaHandler") && s.AssemblyPath == "EVBERO.CommissionEngine.Core.Calculator.dll");
            Assert.Contains(specs, s => s.ID == 6 && s.ClassName == "EVBERO.CommissionEngine.Plugins.Calculator.ScheduledPaymentSchemaHandler.Plugin");
            Assert.Equal(2, (await uow.Languages.ListAllAsync()).Count);
            Assert.NotEmpty(await uow.SystemConfigurations.ListAllAsync());

            // a report function, called the way the services call it (SQL text and named Npgsql parameters)
            var paymentStatuses = await uow.PaymentStatuses.ListAllAsync();
            // Parameters bind by name to the @ markers; every filter gets an empty string or zero,
            // and one row is expected per seeded payment status.
            var rows = uow.ExecuteStoreProcedure(
                "select * from public.\"GetTotalPayoutCommissionsByStatus\"('','',@distributor,@area,0,0,@dealer,0,0,0);",
                new List<NpgsqlParameter> { new("distributor", ""), new("area", ""), new("dealer", "") });
            Assert.NotNull(rows);
            Assert.Equal(paymentStatuses.Count, rows.Rows.Count);
            // Only each function's existence is checked, by name in pg_proc.
            foreach (var fn in new[] { "GetInstantCommissionPivotReport", "GetDealerCommissionData", "GetPayoutCommissionBySegmentandRegion" })
                Assert.Equal(1, uow.ExecuteQuery($"select 1 from pg_proc where proname = '{fn}'").Rows.Count);

            // the seeded tables go on numbering past their seed ids
            var dumpType = (int)(await uow.DumpTypes.ListAllAsync()).First().ID;
            // A trial is already seeded for the first dump type; the one added next gets a
            // positive ID and becomes the last for that type.
            Assert.NotNull(uow.DumpTrials.GetLastDumpTrial(dumpType));
            var trial = uow.DumpTrials.Add(new DumpTrials { DumpTypeID = dumpType, TargetDate = DateTime.Today });
            Assert.True(trial.ID > 0);
            Assert.Equal(trial.ID, uow.DumpTrials.GetLastDumpTrial(trial.DumpTypeID).ID);
        }

        [Fact]
        public async Task Cycle_by_key_comes_with_its_schemas_and_elements_only_when_scheduled()
        {
            using var scope = fx.Scope(out var uow);
            var frequency = (await uow.Frequencies.ListAllAsync()).First();
            // Only the scheduled cycle gets a schema and element; GetScheduledCycle loads that
            // cycle with its schemas and their elements, and returns an empty list for the
            // on-demand one.
            var scheduled = await uow.Cycles.AddAsync(NewCycle("scheduled", frequency.ID, (long)TypeOfCycle.Scheduled));
            var onDemand = await uow.Cycles.AddAsync(NewCycle("on demand", frequency.ID, (long)TypeOfCycle.OnDemand));
            var schema = await uow.Schemas.AddAsync(new Schema { Name = "s", CycleID = scheduled.ID, CalculationSpecificationID = 1, Active = true });
            await uow.Elements.AddAsync(new Element { Name = "e", SchemaId = schema.ID });

            var found = await uow.Cycles.GetScheduledCycle(scheduled.ID);
            var cycle = Assert.Single(found);
            Assert.Equal("e", Assert.Single(Assert.Single(cycle.Schemas).Elements).Name);
            Assert.Empty(await uow.Cycles.GetScheduledCycle(onDemand.ID));
            // Specification 1 is the seeded one checked in the first test.
            Assert.NotNull((await uow.Schemas.GetSchemaIncludeSchemaHandlerType(schema.ID)).CalculationSpecification);
        }

        [Fact]
        public async Task Commission_report_filters_by_dates_and_channel_member()
        {
            using var scope = fx.Scope(out var uow);
            var status = (await uow.Statuses.ListAllAsync()).First().ID;
            var day = new DateTime(2021, 3, 10);
            // Two rows fall in the day-1 to day+1 window; the second RPT-A row lies 40 days later,
            // outside it.
            foreach (var (dealer, date) in new[] { ("RPT-A", day), ("RPT-B", day), ("RPT-A", day.AddDays(40)) })
                await uow.EvaluationResults.AddAsync(new EvaluationResult { Dealer = dealer, CreationDate = date, StatusID = status, Amount = 1 });

            // An empty channel member applies no dealer filter, giving both RPT- rows; naming
            // RPT-A leaves its one in-window row.
            var all = await uow.EvaluationResults.GetCommissionReport(day.AddDays(-1), day.AddDays(1), "");
            Assert.Equal(2, all.Count(r => r.Dealer.StartsWith("RPT-")));
            var one = await uow.EvaluationResults.GetCommissionReport(day.AddDays(-1), day.AddDays(1), "RPT-A");
            Assert.Equal("RPT-A", Assert.Single(one).Dealer);
        }

        [Fact]
        public async Task Batch_upsert_updates_rows_matching_the_key_properties_and_inserts_the_rest()
        {
            using var scope = fx.Scope(out var uow);
            // Rows are matched on the pair (CommissionInfoTypesRef, RecordId), not on the key.
            var config = new BulkConfig { UpdateByProperties = new() { "CommissionInfoTypesRef", "RecordId" } };
            await uow.CommissionInfoCapture.BatchInsertOrUpdate(new List<CommissionInfoCapture>
            {
                new() { CommissionInfoTypesRef = 1, RecordId = "UP-1", Amount = 10, RecordDate = DateTime.Today },
                new() { CommissionInfoTypesRef = 2, RecordId = "UP-1", Amount = 20, RecordDate = DateTime.Today },
            }, config);
            // (1, UP-1) matches and is updated from 10 to 11, (1, UP-2) is new and inserted, and
            // (2, UP-1) is absent from this batch and keeps 20, giving the three rows below.
            await uow.CommissionInfoCapture.BatchInsertOrUpdate(new List<CommissionInfoCapture>
            {
                new() { CommissionInfoTypesRef = 1, RecordId = "UP-1", Amount = 11, RecordDate = DateTime.Today },
                new() { CommissionInfoTypesRef = 1, RecordId = "UP-2", Amount = 30, RecordDate = DateTime.Today },
            }, config);

            var rows = (await uow.CommissionInfoCapture.ListAllAsync(x => x.RecordId.StartsWith("UP-")))
                .OrderBy(x => x.RecordId).ThenBy(x => x.CommissionInfoTypesRef).Select(x => (x.CommissionInfoTypesRef, x.RecordId, x.Amount)).ToList();
            Assert.Equal(new[] { (1L, "UP-1", 11d), (2L, "UP-1", 20d), (1L, "UP-2", 30d) }, rows);
        }

        [Fact]
        public async Task CompleteAsync_saves_through_the_audited_context()
        {
            using var scope = fx.Scope(out var uow);
            // The concrete context lets the entity be added directly; CompleteAsync then saves it
            // and reports one affected row.
            var context = (CommissionContext)uow.Context();
            context.HierarchyTypes.Add(new HierarchyType { Name = "audited", DisplayName = "Audited" });
            Assert.Equal(1, await uow.CompleteAsync());

            var saved = await context.HierarchyTypes.AsNoTracking().SingleAsync(h => h.Name == "audited");
            // CreatedBy was never set on the entity, so the save fills it; the fixture's queue
            // must also hold an Entity Framework event listing the insert.
            Assert.Equal("System", saved.CreatedBy);
            Assert.Contains(fx.AuditEvents, e => e is Audit.EntityFramework.AuditEventEntityFramework ef
                && ef.EntityFrameworkEvent.Entries.Any(x => x.Table == "HierarchyType" && x.Action == "Insert"));
        }

        [Fact]
        public async Task Reclaimed_logs_move_into_the_instant_request_log()
        {
            using var scope = fx.Scope(out var uow);
            // The returned log id marks where the range to reclaim starts.
            var startId = await uow.Logs.LogToDb("reclaim-test", CommissionEngine.Common.DataContract.LogType.Warning, "first", "m1");
            await uow.Logs.LogToDb("reclaim-test", CommissionEngine.Common.DataContract.LogType.Warning, "second", "m2");

            // The asserts below show both logs moved, tagged with request 77 and master datum 5.
            uow.Logs.ReclaimInstantCommissionRequestLogs(77, 5, startId);

            var moved = await uow.InstantCommissionRequestLogs.ListAllAsync(x => x.InstantCommissionRequestID == 77);
            Assert.Equal(new[] { "m1", "m2" }, moved.OrderBy(x => x.ID).Select(x => x.Description).ToArray());
            Assert.All(moved, x => Assert.Equal(5, x.MasterDatumID));
        }

        /// <summary>
        /// An enabled cycle with both dates set to now.
        /// </summary>
        static Cycle NewCycle(string name, long frequencyId, long cycleTypeId) => new Cycle
        {
            Name = name, FrequencyId = frequencyId, CycleTypeId = cycleTypeId, IsEnabled = true,
            CreationDate = DateTime.Now, UpdatedDate = DateTime.Now
        };
    }
}

/*
 * Seeds the EF Core model with fixed reference rows through HasData, so the rows travel with
 * migrations instead of being inserted at run time. The frequency, status, cycle type, payment
 * status and dump type tables each get one row per enum member, with the member's number as ID and
 * its name as text. Hard-coded rows follow for languages, eight schema calculation specifications,
 * three event types, system configuration and one DTM command. The commission rule builder's
 * tables come last; their IDs come from running counters and refer to one another. SQL text is
 * stored with numbered placeholders left for later filling, while some enum numbers are baked into
 * it at seed time.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace EVBERO.CommissionEngine.Core.Persistence
{
    /// <summary>
    /// A static class, so Seed can be an extension method on ModelBuilder. It keeps no state, and
    /// each call registers the same rows apart from the timestamp.
    /// </summary>
    public static class ModelBuilderExtensions
    {
        /// <summary>
        /// Runs on the ModelBuilder while the EF Core model is built. Every HasData row carries an
        /// explicit ID because EF Core needs seed keys given up front, and two rows of one entity
        /// sharing an ID make model building fail. Editing any seeded value, including an enum
        /// member's name or number, changes the model's seed data and needs a new migration to
        /// reach an existing database.
        /// </summary>
        public static void Seed(this ModelBuilder modelBuilder)
        {
            // Taken once so that every row seeded by this call shares one CreatedAt value. It
            // comes from the local clock when Seed runs, so it differs from one run to the next.
            DateTime seedDate = DateTime.Now;
            // the handlers are the calculator's own classes (rows 3–8: the history plug-ins built into it), loaded from the calculator assembly in the application folder
            const string calculatorAssembly = "EVBERO.CommissionEngine.Core.Calculator.dll";
            // This prefix forms ClassName only for specification IDs 1 and 2; IDs 3 to 8 spell out
            // full class names. calculatorAssembly is the AssemblyPath of all eight. In the
            // history rows' BaseQuery, the first piece is a plain string and the rest are
            // interpolated, so {0}, {{1}} and {{5}} are all stored as {0}, {1} and {5}. With {1}
            // filled as 42, only rows whose history and AchievedEvent MasterDatumID are both 42
            // join. Filled as null, the is not null test fails and nothing joins. IDs 3 and 6, 4
            // and 7, and 5 and 8 differ only in ID, Name and ClassName.
            const string handlerNamespace = "EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler.";

            //seed Frequency 
            foreach (FrequencyEnum item in Enum.GetValues(typeof(FrequencyEnum)))
            {
                // Seeds one Frequency row per FrequencyEnum member. ID is the member's number and
                // Name its identifier, so a member X = 2 seeds ID 2 with Name "X". Enum.GetValues
                // returns the members sorted by unsigned value, and member numbers must be unique
                // to stay valid keys.
                modelBuilder.Entity<Frequency>().HasData(
              new Frequency { ID = (int)item, Name = item.ToString(), CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() }
            );
            }

            //seed Status 
            foreach (StatusEnum item in Enum.GetValues(typeof(StatusEnum)))
            {
                // Status rows use the same scheme, with the enum number as ID and the member name
                // as Name. The type is written with its full Domain namespace here.
                modelBuilder.Entity<EVBERO.CommissionEngine.Core.Domain.Status>().HasData(
              new EVBERO.CommissionEngine.Core.Domain.Status { ID = (int)item, Name = item.ToString(), CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() }
            );
            }

            //seed CycleType 
            foreach (CycleTypeEnum item in Enum.GetValues(typeof(CycleTypeEnum)))
            {
                // CycleType rows follow the same scheme, one per CycleTypeEnum member.
                modelBuilder.Entity<CycleType>().HasData(
              new CycleType { ID = (int)item, Name = item.ToString(), CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() }
            );
            }

            //seed Payment Status 
            foreach (PaymentStatusEnum item in Enum.GetValues(typeof(PaymentStatusEnum)))
            {
                // PaymentStatus rows follow the same scheme, one per PaymentStatusEnum member.
                modelBuilder.Entity<EVBERO.CommissionEngine.Core.Domain.PaymentStatus>().HasData(
              new EVBERO.CommissionEngine.Core.Domain.PaymentStatus { ID = (int)item, Name = item.ToString(), CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() }
            );
            }

            //seed Language 
            modelBuilder.Entity<EVBERO.CommissionEngine.Core.Domain.Language>().HasData(
              new EVBERO.CommissionEngine.Core.Domain.Language { ID = 1, Name = "English", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
              new EVBERO.CommissionEngine.Core.Domain.Language { ID = 2, Name = "Arabic", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() }
            );

            //Seed dumpTypes
            foreach (DumpType dumpType in Enum.GetValues(typeof(DumpType)))
            {
                // Each DumpType member drives two tables: a DumpTypes row whose Type is the member
                // name, and a DumpTrials row below it that shares the same number.
                modelBuilder.Entity<DumpTypes>().HasData(
                    new DumpTypes { ID = (int)dumpType, Type = dumpType.ToString() }
                    );
                // Declared inside the loop, so the literal is parsed again on each pass by
                // DateTime.Parse under the current culture. The result is a midnight value of
                // unspecified Kind that every DumpTrials row shares.
                string TargetDate = "2022-01-01";
                // ID and DumpTypeID both take the enum number. The trial seeded for a member with
                // value 3 therefore has ID 3 and points at DumpTypes row 3, giving one trial per
                // dump type.
                modelBuilder.Entity<DumpTrials>().HasData(
                    new DumpTrials { ID = (int)dumpType, DumpTypeID = (int)dumpType, TargetDate = DateTime.Parse(TargetDate) }
                    );
            }

          
            //Plugin 
            modelBuilder.Entity<SchemaCalculationSpecification>().HasData(
              new SchemaCalculationSpecification
              {
                  ID = 1,
                  Name = "Instant Activation",
                  SchemaHandlerType = "InstantActivation",
                  BaseQuery = "Select A.* From \"Activation\" A Where A.\"ActivationDate\" between '{0}' and '{1}';",
                  CreatedAt = seedDate,
                  CreatedBy = CreatedByEnum.System.ToString(),
                  ClassName = handlerNamespace + "InstantActivationCommissionSchemaHandler",
                  BasePath = "",
                  AssemblyPath = calculatorAssembly
              },
              new SchemaCalculationSpecification
              {
                  ID = 2,
                  Name = "Dealer",
                  SchemaHandlerType = "Dealer",
                  BaseQuery = "Select D.* From \"DealerCommissionDatum\" D Where D.\"CreatedAt\" between '{0}' and '{1}';",
                  CreatedAt = seedDate,
                  CreatedBy = CreatedByEnum.System.ToString(),
                  ClassName = handlerNamespace + "DealerBaseCommissionSchemaHandler",
                  BasePath = "",
                  AssemblyPath = calculatorAssembly
              },
              new SchemaCalculationSpecification
              {
                  ID = 3,
                  Name = "Payment History",
                  SchemaHandlerType = nameof(SchemaHandlerEnum.PaymentHistory),
                  BaseQuery = "Select Distinct {0}.* From \"PaymentHistories\" PHC " +                    
                    $" Inner Join \"AchievedEvent\" AE " +
                    $"on PHC.\"MasterDatumID\" = AE.\"MasterDatumID\" " +
                    $"and (({{1}} is not null and PHC.\"MasterDatumID\" = {{1}} and AE.\"MasterDatumID\" ={{1}})) and {{5}};",
                  CreatedAt = seedDate,
                  CreatedBy = CreatedByEnum.System.ToString(),
                  ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.PaymentSchemaHandler.Plugin",
                  BasePath = "",
                    AssemblyPath = calculatorAssembly
              },
                new SchemaCalculationSpecification
                {
                    ID = 4,
                    Name = "Order History",
                    SchemaHandlerType = nameof(SchemaHandlerEnum.OrderHistory),
                    BaseQuery = "Select Distinct {0}.* From \"OrderHistories\" OHC " +
                    $" Inner Join \"AchievedEvent\" AE " +
                    $"on OHC.\"MasterDatumID\" = AE.\"MasterDatumID\" " +
                    $"and (({{1}} is not null and OHC.\"MasterDatumID\" = {{1}} and AE.\"MasterDatumID\" ={{1}})) and {{5}};",
                    CreatedAt = seedDate,
                    CreatedBy = CreatedByEnum.System.ToString(),
                    ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.OrderHistoryCommissionSchemaHandler.Plugin",
                    BasePath = "",
                     AssemblyPath = calculatorAssembly
                },
                new SchemaCalculationSpecification
                {
                    ID = 5,
                    Name = "Upgrade History",
                    SchemaHandlerType = nameof(SchemaHandlerEnum.UpgradeHistory),
                    BaseQuery = "Select Distinct {0}.* From \"UpgradeHistories\" UHC " +
                    $" Inner Join \"AchievedEvent\" AE " +
                    $"on UHC.\"MasterDatumID\" = AE.\"MasterDatumID\" " +
                    $"and (({{1}} is not null and UHC.\"MasterDatumID\" = {{1}} and AE.\"MasterDatumID\" ={{1}})) and {{5}};",
                    CreatedAt = seedDate,
                    CreatedBy = CreatedByEnum.System.ToString(),
                    ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.UpgradeHistoryCommissionSchemaHandler.Plugin",
                    BasePath = "",
                      AssemblyPath = calculatorAssembly
                },
                new SchemaCalculationSpecification
                {
                    ID = 6,
                    Name = "Scheduled Payment History",
                    SchemaHandlerType = nameof(SchemaHandlerEnum.PaymentHistory),
                    BaseQuery = "Select Distinct {0}.* From \"PaymentHistories\" PHC " +
                    $" Inner Join \"AchievedEvent\" AE " +
                    $"on PHC.\"MasterDatumID\" = AE.\"MasterDatumID\" " +
                    $"and (({{1}} is not null and PHC.\"MasterDatumID\" = {{1}} and AE.\"MasterDatumID\" ={{1}})) and {{5}};",
                    CreatedAt = seedDate,
                    CreatedBy = CreatedByEnum.System.ToString(),
                    ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.ScheduledPaymentSchemaHandler.Plugin",
                    BasePath = "",
                      AssemblyPath = calculatorAssembly
                },
                new SchemaCalculationSpecification
                {
                    ID = 7,
                    Name = "Scheduled Order History",
                    SchemaHandlerType = nameof(SchemaHandlerEnum.OrderHistory),
                    BaseQuery = "Select Distinct {0}.* From \"OrderHistories\" OHC " +
                    $" Inner Join \"AchievedEvent\" AE " +
                    $"on OHC.\"MasterDatumID\" = AE.\"MasterDatumID\" " +
                    $"and (({{1}} is not null and OHC.\"MasterDatumID\" = {{1}} and AE.\"MasterDatumID\" ={{1}})) and {{5}};",
                    CreatedAt = seedDate,
                    CreatedBy = CreatedByEnum.System.ToString(),
                    ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.ScheduledOrderSchemaHandler.Plugin",
                    BasePath = "",
                      AssemblyPath = calculatorAssembly
                },
                new SchemaCalculationSpecification
                {
                    ID = 8,
                    Name = "Scheduled Upgrade History",
                    SchemaHandlerType = nameof(SchemaHandlerEnum.UpgradeHistory),
                    BaseQuery = "Select Distinct {0}.* From \"UpgradeHistories\" UHC " +
                    $" Inner Join \"AchievedEvent\" AE " +
                    $"on UHC.\"MasterDatumID\" = AE.\"MasterDatumID\" " +
                    $"and (({{1}} is not null and UHC.\"MasterDatumID\" = {{1}} and AE.\"MasterDatumID\" ={{1}})) and {{5}};",
                    CreatedAt = seedDate,
                    CreatedBy = CreatedByEnum.System.ToString(),
                    ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.ScheduledUpgradeSchemaHandler.Plugin",
                    BasePath = "",
                    AssemblyPath = calculatorAssembly

              }
            );

            // Only IDs 6, 7 and 8 are seeded, all active and not dynamic. Their Codes are the same
            // letters the history BaseQuery strings use as aliases: PHC for PaymentHistories, OHC
            // for OrderHistories and UHC for UpgradeHistories.
            modelBuilder.Entity<EventType>().HasData(
              new EventType { ID = 6, Name = "Payment History", Code = "PHC", IsActive = true, IsDynamicEvent = false, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
                new EventType { ID = 7, Name = "Order History", Code = "OHC", IsActive = true, IsDynamicEvent = false, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
                new EventType { ID = 8, Name = "Upgrade History", Code = "UHC", IsActive = true, IsDynamicEvent = false, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() }



            );
            
             // Keys are SystemConfigurationEnums member names taken through ToString, the same
             // enum that GetSystemConfigurationValue takes. Every Value is a string, numeric ones
             // included, so readers must parse them. IDs 5 to 9 hold absolute Windows file paths
             // written as verbatim strings, which keeps each backslash literal. Renaming an enum
             // member changes the Key seeded for that ID.
             modelBuilder.Entity<SystemConfiguration>().HasData(
              new SystemConfiguration {ID = 1, Key = SystemConfigurationEnums.StopCommissionCalculatorAmount.ToString(), Value="27000000000", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
              new SystemConfiguration { ID = 2,  Key = SystemConfigurationEnums.UpdatedAmountFactor.ToString(), Value = "100", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
              new SystemConfiguration { ID = 3, Key = SystemConfigurationEnums.PartnerName.ToString(), Value = "Cymevik", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
              new SystemConfiguration { ID= 4,Key = SystemConfigurationEnums.OutputFormatFile.ToString(), Value = "968", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
             new SystemConfiguration {ID= 5, Key = SystemConfigurationEnums.CSVCommissionPayoutFilePath.ToString(), Value = @"C:\Integration\CreditCommissionByEReload.txt", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
             new SystemConfiguration {ID= 6, Key = SystemConfigurationEnums.CPSMSFilePath.ToString(), Value = @"C:\Integration\SendSMS.txt", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
             new SystemConfiguration {ID= 7, Key = SystemConfigurationEnums.CPRemovePointsFilePath.ToString(), Value = @"C:\Integration\RemovePoints.txt", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
                new SystemConfiguration {ID= 8, Key = SystemConfigurationEnums.CPAddPointsFilePath.ToString(), Value = @"C:\Integration\AddPoints.txt", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() },
                new SystemConfiguration {ID= 9, Key = SystemConfigurationEnums.CPAdjustAccountBalanceFilePath.ToString(), Value = @"C:\Integration\AdjustAccountBalancePGW.txt", CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() }


            );

            // seed DTMCommand row 1, the query ScheduledCycleCalculation runs: the scheduled cycles' evaluation results in the
            // column order of CycleCalculationTemp
            modelBuilder.Entity<DTMCommand>().HasData(new DTMCommand
            {
                ID = 1, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString(),
                Command = "select er.\"SchemaID\", s.\"Name\", e.\"Name\", er.\"Amount\", er.\"ParentCommission\", er.\"CreationDate\", er.\"Dealer\", " +
                          "er.\"ParentDealerCode\", er.\"ParentVat\", er.\"Amount\", er.\"ChildVat\" from public.\"EvaluationResult\" er " +
                          "join public.\"Schema\" s on s.\"ID\" = er.\"SchemaID\" join public.\"Element\" e on e.\"ID\" = er.\"ElementID\" " +
                          $"join public.\"Cycle\" c on c.\"ID\" = er.\"CycleID\" where c.\"CycleTypeId\" = {(int)TypeOfCycle.Scheduled};"
            });

            // seed CommissionInfoTypes (ids as ActivityTypeEnums): each Command is the select of one captured-record type that the
            // rule builder (GenerateResultQueries) completes and the calculator runs under its INSERT INTO "EvaluationResult"
            // column list ({0} cycle, {1} cycle transaction, {2} cycle-transaction schema, {3} element); the rule's actions
            // replace the amount placeholder and its conditions are added before the closing ';'
            foreach (ActivityTypeEnums item in Enum.GetValues(typeof(ActivityTypeEnums)))
            {
                // All gets no CommissionInfoTypes row. The rule loop below skips it the same way,
                // so every seeded rule's RefCommissionInfoTypesId names a type that exists.
                if (item == ActivityTypeEnums.All) continue;
                // ID is the member's number, and the same number is interpolated into the where
                // clause, the only $ piece. A member with value 2 therefore gets ID 2 and
                // "CommissionInfoTypesRef" = 2, while {0} to {3} stay literal for later filling.
                // The inner joins on Element {3} and Cycle {0} drop every row if either id is
                // missing. The left join keeps capture rows whose DealerCode has no ChannelMember,
                // leaving ParentChannelMemberCode null. The not exists clause skips capture rows
                // that already hold an EvaluationResult for element {3}, so a rerun adds none
                // twice. The select lists 22 items in fixed positions.
                modelBuilder.Entity<CommissionInfoTypes>().HasData(new CommissionInfoTypes
                {
                    ID = (long)item, Description = item.ToString(), IsVisible = true, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString(),
                    Command = "select now(), 'System', null::timestamp, null, {3}, e.\"SchemaId\", 0.0 as \"Amount\", now(), null::timestamp, \"CIC\".\"DealerCode\", 1, {0}, false, " +
                              "c.\"ChannelMemberSalesType\", c.\"ChannelMemberType\", 0, 0, cm.\"ParentChannelMemberCode\", \"CIC\".\"ID\", {1}, {2}, \"CIC\".\"RecordId\" " +
                              "from public.\"CommissionInfoCapture\" \"CIC\" join public.\"Element\" e on e.\"ID\" = {3} join public.\"Cycle\" c on c.\"ID\" = {0} " +
                              "left join public.\"ChannelMember\" cm on cm.\"ChannelMemberCode\" = \"CIC\".\"DealerCode\" " +
                              $"where \"CIC\".\"CommissionInfoTypesRef\" = {(long)item} and not exists (select 1 from public.\"EvaluationResult\" er " +
                              "where er.\"CommissionInfOidRef\" = \"CIC\".\"ID\" and er.\"ElementID\" = {3});"
                });
            }

            // seed the rule builder (GetCommissionRuleBulders): data types, the SQL operations GenerateResultQueries formats
            // ({0} the field, {1} the value) and, per CommissionInfoTypes row, one condition per "CIC" (CommissionInfoCapture)
            // column its Command selects from and the action that replaces the amount placeholder (0.0 as "Amount")
            string[] dataTypes = { "String", "Number", "Date" };
            // IDs follow array order: 1 String, 2 Number, 3 Date. The RefDataTypeId numbers in the
            // rules and the positions in dataTypeOperations below depend on this order.
            for (int i = 0; i < dataTypes.Length; i++)
                modelBuilder.Entity<CommissionRulesDataType>().HasData(new CommissionRulesDataType { ID = i + 1, Name = dataTypes[i], CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() });
            // Each code wraps the field in double quotes and the value in single quotes, so
            // Greater Than filled with Amount and 100 reads "Amount" > '100'. Contains puts the
            // value between % wildcards, so any % or _ inside the value also acts as a wildcard.
            string[,] operations = { { "Equal", "\"{0}\" = '{1}'" }, { "Not Equal", "\"{0}\" <> '{1}'" }, { "Greater Than", "\"{0}\" > '{1}'" },
                { "Greater Than Or Equal", "\"{0}\" >= '{1}'" }, { "Less Than", "\"{0}\" < '{1}'" }, { "Less Than Or Equal", "\"{0}\" <= '{1}'" },
                { "Contains", "\"{0}\" like '%{1}%'" } };
            // GetLength(0) counts the seven pairs, so IDs run 1 to 7, from Equal as 1 through Less
            // Than Or Equal as 6, then Contains as 7.
            for (int i = 0; i < operations.GetLength(0); i++)
                modelBuilder.Entity<CommissionRulesOperations>().HasData(new CommissionRulesOperations { ID = i + 1, OperationsDescription = operations[i, 0], OperationsCode = operations[i, 1], CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() });
            // Position i lists the operation IDs allowed for data type i + 1. String gets Equal,
            // Not Equal and Contains (1, 2, 7), and Number and Date each get the six comparisons 1
            // to 6, fifteen pairs in all.
            int[][] dataTypeOperations = { new[] { 1, 2, 7 }, new[] { 1, 2, 3, 4, 5, 6 }, new[] { 1, 2, 3, 4, 5, 6 } };
            // The counter is shared across all data types and pre-incremented, so link IDs run 1
            // to 15 without gaps: String takes 1 to 3, Number 4 to 9 and Date 10 to 15.
            int operationDataTypeId = 0;
            for (int i = 0; i < dataTypeOperations.Length; i++)
                foreach (int operationId in dataTypeOperations[i])
                    modelBuilder.Entity<CommissionRulesOperationsDataType>().HasData(new CommissionRulesOperationsDataType { ID = ++operationDataTypeId, RefCommissionRulesDataTypeId = i + 1, RefCRulesOperationsId = operationId, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() });
            (string Column, int DataType)[] captureFields = { ("FDN_MSISDN", 1), ("DealerCode", 1), ("AccountId", 1), ("BillNo", 1), ("ContractId", 1),
                ("PlanName", 1), ("PlanCode", 1), ("Amount", 2), ("OldPlanName", 1), ("OldPlanCode", 1), ("OldPlanPrice", 2), ("RecordDate", 3),
                ("SoldToParty", 1), ("SubscriptionType", 1), ("UserId", 1), ("ActivationId", 1) };
            // Rule IDs run on from this counter across all activity types. The skip of All happens
            // before any increment, so All uses no IDs. Each remaining type takes 17 IDs in a row,
            // 16 conditions then one action, so the first type gets 1 to 17 and the second 18 to
            // 34.
            int ruleId = 0;
            // Enum.GetValues orders members by unsigned value. Adding a member numbered below
            // existing ones therefore shifts the rule IDs of every later type and changes seed
            // data for rows already in place.
            foreach (ActivityTypeEnums item in Enum.GetValues(typeof(ActivityTypeEnums)))
            {
                if (item == ActivityTypeEnums.All) continue;
                // Adds one condition per capture field, with IsCondition 1. FiledName carries the
                // "CIC" alias that the CommissionInfoTypes Command gives CommissionInfoCapture, so
                // DealerCode becomes "CIC"."DealerCode". DisplayName keeps the bare column, and
                // RefDataTypeId the field's 1, 2 or 3.
                foreach (var field in captureFields)
                    modelBuilder.Entity<CommissionRules>().HasData(new CommissionRules { ID = ++ruleId, RefCommissionInfoTypesId = (long)item, FiledName = "\"CIC\".\"" + field.Column + "\"", DisplayName = field.Column, RefDataTypeId = field.DataType, IsCondition = 1, IsVisible = true, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() });
                // Adds the action row, with IsCondition 0 and the Number type. Its FiledName is
                // the same text "0.0" that the Command selects as "Amount", so the two literals
                // must change together.
                modelBuilder.Entity<CommissionRules>().HasData(new CommissionRules { ID = ++ruleId, RefCommissionInfoTypesId = (long)item, FiledName = "0.0", DisplayName = "Amount", RefDataTypeId = 2, IsCondition = 0, IsVisible = true, CreatedAt = seedDate, CreatedBy = CreatedByEnum.System.ToString() });
            }
        }
    }
}

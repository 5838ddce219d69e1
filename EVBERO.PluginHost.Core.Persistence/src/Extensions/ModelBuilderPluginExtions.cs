/*
 * Seeds the plugin host's fixed rows into the EF Core model through HasData: Plugin rows pairing a
 * type name with an assembly path, two PluginType rows, Process rows, ProcessAdapter rows placing
 * plugins in a process with a position, and four TaskStatus rows. Seed first derives a base
 * directory from the current working directory, then builds the paths inline or through the three
 * SetDLL helpers and feeds them into the Plugin rows. HasData values are part of the model, so
 * editing any value here, or running from another working directory, shows up as data changes in
 * the next migration.
 */
using EVBERO.PluginHost.Core.Domain.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;
using System.Threading.Tasks;

namespace EVBERO.PluginHost.Core.Persistence.Extensions
{
    /// <summary>
    /// Static class 
    /// </summary>
    public static class ModelBuilderPluginExtions
    {
        /// <summary>
        /// extension for seeding data
        /// </summary>
        /// <param name="modelBuilder"></param>
        public static void Seed(this ModelBuilder modelBuilder)
        {
            // For this single-segment name Directory.GetParent resolves against the current
            // working directory and returns that directory itself, and .Parent moves one level up.
            // With a working directory of C:\work\repo\Host, x is C:\work\repo.
            DirectoryInfo x = Directory.GetParent("CommissionEngine-SalesPoint").Parent;
            // Falls back to the working directory only when it has no parent, that is when it is a
            // file-system root. The result is the directory all absolute plugin paths below start
            // from.
            string baseSorce = x != null ? x.FullName : Directory.GetParent("CommissionEngine-SalesPoint").FullName;
            //Default DataFetch, TranslateActivation,ActivationMap, EventRegistration, Store, Calculator
            // PreparePayout :  PayDataFetch, InsertPayout, ProcessPayment
            #region defaut Mobile 
            string DefDataFetchDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.DataFetch/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.ActivationFetch.dll";
            // Each default path is baseSorce with backslashes turned into forward slashes, then
            // the project folder, build folder and assembly name. From C:\work\repo this gives
            // C:/work/repo/<project>/bin/.../<assembly>.dll.
            string DefActivationMapDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.ActivationMap/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.ActivationMap.dll";
            // The paths are plain strings; nothing checks at seed time that the file exists or
            // contains the type named in ClassName.
            string DefEventRegistrationDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.EventRegistration/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.EventRegistration.dll";
            string DefStoreDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.Store/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.Store.dll";
            // The project folder here is named Translate while the assembly is
            // TranslateActivation; plugin 2 stores this string as is.
            string DefTranslateDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.Translate/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateActivation.dll";
            // Plugin 6 uses this path; CalculatorDLL below builds the identical string for plugin
            // 21, so both rows point at one file.
            string DefCalculatorDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.Calculator.PrepareCycles/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.PrepareCycles.dll";

            // The payout plug-in is built as its own assembly; its folder comes from the setting Prefix (see the host's appsettings.json).
            string DefPayDataFetchDLL = "EVBERO.CommissionEngine.Plugins.Payout.dll";
            // Plugins 8 and 9 read this path and the next one, and each serves two payout
            // processes, so changing either string affects both.
            string DefInsertPayoutDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.PayoutManager.InsertPayout/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.PayoutManager.InsertPayout.dll";
            // Plugin 9 stores this path; it is position 3 of both payout processes.
            string DefProcessPaymentDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.PayoutManager.ProcessPayment/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.PayoutManager.ProcessPayment.dll";
            //CalculatorDLL
            string CalculatorDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.Calculator.PrepareCycles/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.Calculator.PrepareCycles.dll";

            #endregion

            #region KW
            // Kuwait (Data Mangaer)
            SetDLLDataMangerKuwait(baseSorce, out string ActivationFetchDLL, out string ActivationMapDLL, out string ActivationEventRegistrationDLL, out string ActivationStoreDLL, out string ActivationTranslateDLL, out string SpecialNumberFetchDLL, out string SpecialNumberMapDLL, out string SpecialNumberEventRegistrationDLL, out string SpecialNumberStoreDLL, out string SpecialNumberTranslateDLL, out string SubscriptionPlanFetchDLL, out string SubscriptionPlanMapDLL, out string SubscriptionPlanEventRegistrationDLL, out string SubscriptionPlanStoreDLL, out string SubscriptionPlanTranslateDLL, out string VASFetchDLL, out string VASMapDLL, out string VASEventRegistrationDLL, out string VASStoreDLL, out string VASTranslateDLL, out string DealerCommissionFetchDLL, out string DealerCommissionMapDLL, out string DealerCommissionEventRegistrationDLL, out string DealerCommissionStoreDLL, out string DealerCommissionTranslateDLL);

            //PayoutManager
            SetDLLPayoutKuwait(baseSorce, out string PayDataFetchKWDLL, out string InsertPayoutKWDLL, out string ProcessPaymentKWDLL);
            #endregion

            # region Albevex
            // Fills fifteen paths, five steps for each of three record kinds. Unlike the other
            // helpers it does not use baseSorce, so the matching Plugin rows carry the base
            // directory separately in BasePath.
            SetDLLDataMangegerAlbevex(baseSorce, out string OrderHistoryFetchDLL, out string OrderHistoryMapDLL, out string OrderHistoryEventRegistrationDLL, out string OrderHistoryEventStoreDLL, out string TranslateOrderHistoryDLL, out string PaymentHistoryFetchDLL, out string PaymentHistoryMapDLL, out string PaymentHistoryEventRegistrationDLL, out string PaymentHistoryEventStoreDLL, out string TranslatePaymentHistoryDLL, out string UpgradeHistoryFetchDLL, out string UpgradeHistoryMapDLL, out string UpgradeHistoryEventRegistrationDLL, out string UpgradeHistoryEventStoreDLL, out string TranslateUpgradeHistoryDLL);
            #endregion

            // Every Plugin row is declared in this lambda. HasData identifies seed rows by primary
            // key, so each needs an explicit Id used by no other Plugin row; a repeated Id makes
            // model building fail. Ids in use are 1–9, 21–24, 1001–1025 and 2001–2015.
            modelBuilder.Entity<Plugin>(entity =>
            {
                // Plugin 1 is position 1 of process 1 through adapter 1. Its ClassName and
                // assembly carry ActivationFetch, while the project folder in its path is
                // DataFetch.
                entity.HasData(
                    new Plugin
                    {
                        Id = 1,
                        Name = "DataFetch",
                        ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.ActivationFetch.Plugin",
                        TypeId = 1,
                        Active = false,
                        Path = DefDataFetchDLL
                    });
                // Plugin 2, position 2 of process 1. Plugins 1–9 set TypeId to the literal 1,
                // while later groups take it from PluginTypeConst.
                entity.HasData(
                    new Plugin
                    {
                        Id = 2,
                        Name = "TranslateActivation",
                        ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateActivation.Plugin",
                        TypeId = 1,
                        Active = false,
                        Path = DefTranslateDLL
                    });
                // Plugin 3, position 3 of process 1. The default rows set no BasePath, so Path
                // alone holds the full location.
                entity.HasData(
                    new Plugin
                    {
                        Id = 3,
                        Name = "ActivationMap",
                        ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.ActivationMap.Plugin",
                        TypeId = 1,
                        Active = false,
                        Path = DefActivationMapDLL
                    });
                // Plugin 4, position 4 of process 1, between the map and store steps.
                entity.HasData(
                    new Plugin
                    {
                        Id = 4,
                        Name = "EventRegistration",
                        ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.EventRegistration.Plugin",
                        TypeId = 1,
                        Active = false,
                        Path = DefEventRegistrationDLL
                    });
                // Plugin 5 ends process 1 at position 5; like the other default data plugins it is
                // seeded with Active false.
                entity.HasData(
                   new Plugin
                   {
                       Id = 5,
                       Name = "Store",
                       ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.Store.Plugin",
                       TypeId = 1,
                       Active = false,
                       Path = DefStoreDLL
                   });
                // Plugin 6 is the only step of process 2, through adapter 6. Plugin 21 has the
                // same ClassName and path and serves process 5.
                entity.HasData(
                    new Plugin
                    {
                        Id = 6,
                        Name = "Calculator",
                        ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.PrepareCycles.Plugin",
                        TypeId = 1,
                        Active = false,
                        Path = DefCalculatorDLL
                    });

                // The only Plugin row seeded with Active true. Its Path is a bare file name with
                // no directory, and its ClassName sits in an OT namespace. Adapters 7 and 2016 put
                // it first in both payout processes.
                entity.HasData(
                    new Plugin
                    {
                        Id = 7,
                        Name = "PayDataFetch",
                        ClassName = "EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.OT.Plugin",
                        TypeId = 1,
                        Active = true,
                        Path = DefPayDataFetchDLL
                    });
                // Plugin 8 is position 2 in process 3 and in the ProcessID payout process, through
                // adapters 8 and 2017.
                entity.HasData(
                new Plugin
                {
                    Id = 8,
                    Name = "InsertPayout",
                    ClassName = "EVBERO.CommissionEngine.Plugins.PayoutManager.InsertPayout.Plugin",
                    TypeId = 1,
                    Active = false,
                    Path = DefInsertPayoutDLL
                });
                // Plugin 9 is position 3 in both payout processes, through adapters 9 and 2018.
                entity.HasData(
            new Plugin
            {
                Id = 9,
                Name = "ProcessPayment",
                ClassName = "EVBERO.CommissionEngine.Plugins.PayoutManager.ProcessPayment.Plugin",
                TypeId = 1,
                Active = false,
                Path = DefProcessPaymentDLL
            });

                #region Albevex data mnamnger
                // Plugins 2001–2015 keep Path relative, starting with '/', and put the normalized
                // base directory in BasePath. Joined as strings, C:/work/repo and this Path give
                // C:/work/repo/<project>/bin/.../<assembly>.dll. TypeId comes from
                // PluginTypeConst.BuiltIn.
                entity.HasData(
              new Plugin
              {
                  Id = 2001,
                  Name = "OrderHistoryFetch",
                  ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryFetch.Plugin",
                  TypeId = (int)PluginTypeConst.BuiltIn,
                  Active = false,
                  Path = OrderHistoryFetchDLL,
                  BasePath = baseSorce.Replace("\\", "/")
              });
                // Position 2 of process 2001 through adapter 2002: the translate step comes right
                // after the fetch.
                entity.HasData(
             new Plugin
             {
                 Id = 2002,
                 Name = "TranslateOrderHistory",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateOrderHistory.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = TranslateOrderHistoryDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Position 3 of process 2001, the map step.
                entity.HasData(
             new Plugin
             {
                 Id = 2003,
                 Name = "OrderHistoryMap",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryMap.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = OrderHistoryMapDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Position 4 of process 2001, the event registration step.
                entity.HasData(
             new Plugin
             {
                 Id = 2004,
                 Name = "OrderHistoryEventRegistration",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryEventRegistration.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = OrderHistoryEventRegistrationDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Last step of process 2001 at position 5. The store plugins in this group carry
                // EventStore in their names, where the KW rows use Store.
                entity.HasData(
             new Plugin
             {
                 Id = 2005,
                 Name = "OrderHistoryEventStore",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryEventStore.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = OrderHistoryEventStoreDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Plugins 2006–2010 make up process 2002 through adapters 2006–2010, in the same
                // fetch, translate, map, event registration, store order.
                entity.HasData(
                    new Plugin
                    {
                        Id = 2006,
                        Name = "PaymentHistoryFetch",
                        ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryFetch.Plugin",
                        TypeId = (int)PluginTypeConst.BuiltIn,
                        Active = false,
                        Path = PaymentHistoryFetchDLL,
                        BasePath = baseSorce.Replace("\\", "/")
                    });
                // Position 2 of process 2002, the translate step.
                entity.HasData(
             new Plugin
             {
                 Id = 2007,
                 Name = "TranslatePaymentHistory",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslatePaymentHistory.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = TranslatePaymentHistoryDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Position 3 of process 2002, the map step.
                entity.HasData(
             new Plugin
             {
                 Id = 2008,
                 Name = "PaymentHistoryMap",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryMap.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = PaymentHistoryMapDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Position 4 of process 2002, the event registration step.
                entity.HasData(
             new Plugin
             {
                 Id = 2009,
                 Name = "PaymentHistoryEventRegistration",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryEventRegistration.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = PaymentHistoryEventRegistrationDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Last step of process 2002 at position 5.
                entity.HasData(
             new Plugin
             {
                 Id = 2010,
                 Name = "PaymentHistoryEventStore",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryEventStore.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = PaymentHistoryEventStoreDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Plugins 2011–2015 make up process 2003 through adapters 2011–2015, in the same
                // five-step order.
                entity.HasData(
                    new Plugin
                    {
                        Id = 2011,
                        Name = "UpgradeHistoryFetch",
                        ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryFetch.Plugin",
                        TypeId = (int)PluginTypeConst.BuiltIn,
                        Active = false,
                        Path = UpgradeHistoryFetchDLL,
                        BasePath = baseSorce.Replace("\\", "/")
                    });
                // Position 2 of process 2003, the translate step.
                entity.HasData(
             new Plugin
             {
                 Id = 2012,
                 Name = "TranslateUpgradeHistory",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateUpgradeHistory.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = TranslateUpgradeHistoryDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Position 3 of process 2003, the map step.
                entity.HasData(
             new Plugin
             {
                 Id = 2013,
                 Name = "UpgradeHistoryMap",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryMap.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = UpgradeHistoryMapDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Position 4 of process 2003, the event registration step.
                entity.HasData(
             new Plugin
             {
                 Id = 2014,
                 Name = "UpgradeHistoryEventRegistration",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryEventRegistration.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = UpgradeHistoryEventRegistrationDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                // Last step of process 2003. BasePath is recomputed from baseSorce on each row of
                // this group, so all fifteen rows hold the same value.
                entity.HasData(
             new Plugin
             {
                 Id = 2015,
                 Name = "UpgradeHistoryEventStore",
                 ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryEventStore.Plugin",
                 TypeId = (int)PluginTypeConst.BuiltIn,
                 Active = false,
                 Path = UpgradeHistoryEventStoreDLL,
                 BasePath = baseSorce.Replace("\\", "/")
             });
                #endregion
                // KW rows 1001–1025 take TypeId from PluginTypeConst.Coustom and an absolute Path
                // from SetDLLDataMangerKuwait, with no BasePath. Each block of five serves one
                // ProcessID member through adapters with the same Ids.
                entity.HasData(
        new Plugin
        {
            Id = 1001,
            Name = "ActivationFetch",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.ActivationFetch.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = ActivationFetchDLL
        });
                // Same Name as plugin 2 but a different Id, class and path. Name is not unique
                // among Plugin rows, so only Id tells them apart.
                entity.HasData(
        new Plugin
        {
            Id = 1002,
            Name = "TranslateActivation",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateActivation.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = ActivationTranslateDLL
        });
                // Position 3 of ProcessID.ActivationKuwait through adapter 1003.
                entity.HasData(
            new Plugin
            {
                Id = 1003,
                Name = "ActivationMap",
                ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.ActivationMap.KW.Plugin",
                TypeId = (int)PluginTypeConst.Coustom,
                Active = false,
                Path = ActivationMapDLL
            });
                // Position 4 of the activation chain through adapter 1004.
                entity.HasData(
        new Plugin
        {
            Id = 1004,
            Name = "ActivationEventRegistration",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.ActivationEventRegistration.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = ActivationEventRegistrationDLL
        });
                // Ends the activation chain at position 5 through adapter 1005.
                entity.HasData(
        new Plugin
        {
            Id = 1005,
            Name = "ActivationStore",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.ActivationStore.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = ActivationStoreDLL
        });
                // Plugins 1006–1010 serve ProcessID.SpecialNumberKuwait, starting with this fetch
                // step at position 1.
                entity.HasData(
        new Plugin
        {
            Id = 1006,
            Name = "SpecialNumberFetch",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberFetch.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SpecialNumberFetchDLL
        });
                // The translate step takes SpecialNumberTranslateDLL, whose folder is named
                // TranslateSpecialNumber.KW, unlike the Kind-first folders of the other steps.
                entity.HasData(
        new Plugin
        {
            Id = 1007,
            Name = "TranslateSpecialNumber",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateSpecialNumber.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SpecialNumberTranslateDLL
        });
                // Position 3 of the special-number chain, the map step.
                entity.HasData(
            new Plugin
            {
                Id = 1008,
                Name = "SpecialNumberMap",
                ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberMap.KW.Plugin",
                TypeId = (int)PluginTypeConst.Coustom,
                Active = false,
                Path = SpecialNumberMapDLL
            });
                // Position 4 of the special-number chain, the event registration step.
                entity.HasData(
        new Plugin
        {
            Id = 1009,
            Name = "SpecialNumberEventRegistration",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberEventRegistration.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SpecialNumberEventRegistrationDLL
        });
                // Ends the special-number chain at position 5.
                entity.HasData(
        new Plugin
        {
            Id = 1010,
            Name = "SpecialNumberStore",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberStore.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SpecialNumberStoreDLL
        });
                // Plugins 1011–1015 serve ProcessID.SubscriptionPlanKuwait, starting with this
                // fetch step.
                entity.HasData(
        new Plugin
        {
            Id = 1011,
            Name = "SubscriptionPlanFetch",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanFetch.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SubscriptionPlanFetchDLL
        });
                // Position 2 of the subscription-plan chain, the translate step.
                entity.HasData(
        new Plugin
        {
            Id = 1012,
            Name = "TranslateSubscriptionPlan",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateSubscriptionPlan.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SubscriptionPlanTranslateDLL
        });
                // Position 3 of the subscription-plan chain, the map step.
                entity.HasData(
            new Plugin
            {
                Id = 1013,
                Name = "SubscriptionPlanMap",
                ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanMap.KW.Plugin",
                TypeId = (int)PluginTypeConst.Coustom,
                Active = false,
                Path = SubscriptionPlanMapDLL
            });
                // Position 4 of the subscription-plan chain, the event registration step.
                entity.HasData(
        new Plugin
        {
            Id = 1014,
            Name = "SubscriptionPlanEventRegistration",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanEventRegistration.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SubscriptionPlanEventRegistrationDLL
        });
                // Ends the subscription-plan chain at position 5.
                entity.HasData(
        new Plugin
        {
            Id = 1015,
            Name = "SubscriptionPlanStore",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanStore.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = SubscriptionPlanStoreDLL
        });
                // Plugins 1016–1020 serve ProcessID.VASKuwait, starting with this fetch step.
                entity.HasData(
        new Plugin
        {
            Id = 1016,
            Name = "VASFetch",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.VASFetch.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = VASFetchDLL
        });
                // Position 2 of the VAS chain, the translate step.
                entity.HasData(
        new Plugin
        {
            Id = 1017,
            Name = "TranslateVAS",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateVAS.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = VASTranslateDLL
        });
                // Position 3 of the VAS chain, the map step.
                entity.HasData(
            new Plugin
            {
                Id = 1018,
                Name = "VASMap",
                ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.VASMap.KW.Plugin",
                TypeId = (int)PluginTypeConst.Coustom,
                Active = false,
                Path = VASMapDLL
            });
                // Position 4 of the VAS chain, the event registration step.
                entity.HasData(
        new Plugin
        {
            Id = 1019,
            Name = "VASEventRegistration",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.VASEventRegistration.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = VASEventRegistrationDLL
        });
                // Ends the VAS chain at position 5.
                entity.HasData(
        new Plugin
        {
            Id = 1020,
            Name = "VASStore",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.VASStore.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = VASStoreDLL
        });
                // Plugins 1021–1025 serve ProcessID.DealerCommissionKuwait, starting with this
                // fetch step.
                entity.HasData(
        new Plugin
        {
            Id = 1021,
            Name = "DealerCommissionFetch",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionFetch.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = DealerCommissionFetchDLL
        });
                // Position 2 of the dealer-commission chain, the translate step.
                entity.HasData(
        new Plugin
        {
            Id = 1022,
            Name = "TranslateDealerCommission",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.TranslateDealerCommission.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = DealerCommissionTranslateDLL
        });
                // Position 3 of the dealer-commission chain, the map step.
                entity.HasData(
            new Plugin
            {
                Id = 1023,
                Name = "DealerCommissionMap",
                ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionMap.KW.Plugin",
                TypeId = (int)PluginTypeConst.Coustom,
                Active = false,
                Path = DealerCommissionMapDLL
            });
                // Position 4 of the dealer-commission chain, the event registration step.
                entity.HasData(
        new Plugin
        {
            Id = 1024,
            Name = "DealerCommissionEventRegistration",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionEventRegistration.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = DealerCommissionEventRegistrationDLL
        });
                // Ends the dealer-commission chain at position 5; this is the last of the 25 rows
                // built by SetDLLDataMangerKuwait.
                entity.HasData(
        new Plugin
        {
            Id = 1025,
            Name = "DealerCommissionStore",
            ClassName = "EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionStore.KW.Plugin",
            TypeId = (int)PluginTypeConst.Coustom,
            Active = false,
            Path = DealerCommissionStoreDLL
        });

                #region KW
                // Plugins 21–24 are the KW calculator and payout rows. Plugin 21 reuses plugin 6's
                // PrepareCycles class and file, and is the only step of process 5.
                entity.HasData(
                    new Plugin
                    {
                        Id = 21,
                        Name = "Calculator",
                        ClassName = "EVBERO.CommissionEngine.Plugins.Calculator.PrepareCycles.Plugin",
                        TypeId = (int)PluginTypeConst.Coustom,
                        Active = false,
                        Path = CalculatorDLL
                    });
                // First step of process 6. From here on the adapter Id runs one above the plugin
                // Id, so this is adapter 23.
                entity.HasData(
                    new Plugin
                    {
                        Id = 22,
                        Name = "PayDataFetch",
                        ClassName = "EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.KW.Plugin",
                        TypeId = (int)PluginTypeConst.Coustom,
                        Active = false,
                        Path = PayDataFetchKWDLL
                    });
                // Position 2 of process 6 through adapter 24; its path comes from
                // SetDLLPayoutKuwait.
                entity.HasData(
                  new Plugin
                  {
                      Id = 23,
                      Name = "InsertPayout",
                      ClassName = "EVBERO.CommissionEngine.Plugins.PayoutManager.InsertPayout.KW.Plugin",
                      TypeId = (int)PluginTypeConst.Coustom,
                      Active = false,
                      Path = InsertPayoutKWDLL
                  });
                // Position 3 of process 6 through adapter 25.
                entity.HasData(
            new Plugin
            {
                Id = 24,
                Name = "ProcessPayment",
                ClassName = "EVBERO.CommissionEngine.Plugins.PayoutManager.ProcessPayment.KW.Plugin",
                TypeId = (int)PluginTypeConst.Coustom,
                Active = false,
                Path = ProcessPaymentKWDLL
            });
                #endregion
            });





            // Two PluginType rows, Ids 1 and 1002. Plugins 1–9 store the literal 1, while the
            // other groups store PluginTypeConst values that are not set in this code.
            modelBuilder.Entity<PluginType>(entity =>
            {
                // Type Id 1, the value plugins 1–9 store as a literal TypeId.
                entity.HasData(
                    new PluginType
                    {
                        Id = 1,
                        Name = "BuiltIn"
                    });
                // Second type row; its Id 1002 is not used as a literal TypeId by any plugin
                // seeded here.
                entity.HasData(
                new PluginType
                {
                    Id = 1002,
                    Name = "Custom"
                });
            });

            // Process Ids are 1–3 and 5–6, 1001–1005 for KW, plus four from ProcessID members.
            // Names repeat (Calculator twice, Payout three times), so only Id identifies a
            // process. If a ProcessID member used below equals a literal Id here, HasData rejects
            // the duplicate key when the model is built.
            modelBuilder.Entity<Process>(entity =>
            {
                // Process 1 holds plugins 1–5 through adapters 1–5.
                entity.HasData(
                    new Process
                    {
                        Id = 1,
                        Name = "FetchData",
                        Active = true

                    });
                // Process 2 holds only plugin 6.
                entity.HasData(
                    new Process
                    {
                        Id = 2,
                        Name = "Calculator",
                        Active = true
                    });
                // Process 3 holds plugins 7, 8 and 9 at positions 1 to 3.
                entity.HasData(
                    new Process
                    {
                        Id = 3,
                        Name = "Payout",
                        Active = true
                    });
                #region KW
                // Seeded with the literal Id 1001, while adapters 1001–1005 name their process
                // through ProcessID.ActivationKuwait; changing one side does not move the other.
                entity.HasData(
                   new Process
                   {
                       Id = 1001,
                       Name = "ActivationKuwaitDataManger",
                       Active = true
                   });
                // Adapters 1006–1010 name their process through ProcessID.SpecialNumberKuwait, not
                // this literal.
                entity.HasData(
                   new Process
                   {
                       Id = 1002,
                       Name = "SpecialNumberKuwaitDataManger",
                       Active = true
                   });
                // Adapters 1011–1015 name their process through ProcessID.SubscriptionPlanKuwait.
                entity.HasData(
                   new Process
                   {
                       Id = 1003,
                       Name = "SubscriptionPlanKuwaitDataManger",
                       Active = true
                   });

                // Adapters 1016–1020 name their process through ProcessID.VASKuwait.
                entity.HasData(
                   new Process
                   {
                       Id = 1004,
                       Name = "VASKuwaitDataManger",
                       Active = true
                   });

                // Adapters 1021–1025 name their process through ProcessID.DealerCommissionKuwait.
                entity.HasData(
                   new Process
                   {
                       Id = 1005,
                       Name = "DealerCommissionKuwaitDataManger",
                       Active = true
                   });

                // Process 5 holds only plugin 21, through adapter 21.
                entity.HasData(
            new Process
            {
                Id = 5,
                Name = "Calculator",
                Active = true
            });

                // Process 6 holds plugins 22–24 through adapters 23–25.
                entity.HasData(
            new Process
            {
                Id = 6,
                Name = "Payout",
                Active = true
            });
                #endregion

                #region
                // These rows take their Ids from ProcessID members, while adapters 2001–2015 use
                // the literals 2001, 2002 and 2003 for their ProcessId.
                entity.HasData(
                   new Process
                   {
                       Id = (int)ProcessID.OrderFetchData,
                       Name = "OrderFetchData",
                       Active = true
                   });
                // Second ProcessID-keyed data process; its name ties it to the payment plugins
                // 2006–2010.
                entity.HasData(
                   new Process
                   {
                       Id = (int)ProcessID.PaymentFetchData,
                       Name = "PaymentFetchData",
                       Active = true
                   });
                // Third ProcessID-keyed data process; its name ties it to the upgrade plugins
                // 2011–2015.
                entity.HasData(
                   new Process
                   {
                       Id = (int)ProcessID.UpgradeFetchData,
                       Name = "UpgradeFetchData",
                       Active = true
                   });

                // This payout process reuses plugins 7, 8 and 9 through adapters 2016–2018; it has
                // no plugins of its own.
                entity.HasData(
            new Process
            {
                Id = (int)ProcessID.ALBEVEXPayOut,
                Name = "Payout",
                Active = true
            });
                #endregion
            });



            // Each ProcessAdapter links one plugin to one process, and Ordinary numbers the
            // plugins within that process from 1. In each data process the five steps are numbered
            // fetch 1, translate 2, map 3, event registration 4, store 5. A plugin can appear in
            // several processes, as 7–9 do, but each adapter needs its own Id.
            modelBuilder.Entity<ProcessAdapter>(entity =>
            {
                // Adapter 1 puts plugin 1 first in process 1.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 1,
                        PluginId = 1,
                        ProcessId = 1,
                        Ordinary = 1
                    });
                // Translate step, Ordinary 2 of process 1.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2,
                        PluginId = 2,
                        ProcessId = 1,
                        Ordinary = 2
                    });
                // Map step, Ordinary 3 of process 1.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 3,
                        PluginId = 3,
                        ProcessId = 1,
                        Ordinary = 3
                    });
                // Event registration step, Ordinary 4 of process 1.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 4,
                        PluginId = 4,
                        ProcessId = 1,
                        Ordinary = 4
                    });
                // Store step, Ordinary 5, closes process 1.
                entity.HasData(
                     new ProcessAdapter
                     {
                         Id = 5,
                         PluginId = 5,
                         ProcessId = 1,
                         Ordinary = 5
                     });

                // The only adapter of process 2, Ordinary 1.
                entity.HasData(
                new ProcessAdapter
                {
                    Id = 6,
                    PluginId = 6,
                    ProcessId = 2,
                    Ordinary = 1
                });

                // Process 3 numbers plugins 7, 8 and 9 as 1, 2 and 3; adapters 2016–2018 repeat
                // this for the other payout process.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 7,
                        PluginId = 7,
                        ProcessId = 3,
                        Ordinary = 1
                    });
                // Plugin 8 second in process 3.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 8,
                        PluginId = 8,
                        ProcessId = 3,
                        Ordinary = 2
                    });
                // Plugin 9 third and last in process 3.
                entity.HasData(
            new ProcessAdapter
            {
                Id = 9,
                PluginId = 9,
                ProcessId = 3,
                Ordinary = 3
            });


                #region albevex data manger
                // ProcessId is the literal 2001 for plugins 2001–2005, numbered 1 to 5.
                entity.HasData(
                     new ProcessAdapter
                     {
                         Id = 2001,
                         PluginId = 2001,
                         ProcessId = 2001,
                         Ordinary = 1
                     });
                // Translate step, Ordinary 2 of process 2001.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2002,
                        PluginId = 2002,
                        ProcessId = 2001,
                        Ordinary = 2
                    });
                // Map step, Ordinary 3 of process 2001.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2003,
                        PluginId = 2003,
                        ProcessId = 2001,
                        Ordinary = 3
                    });
                // Event registration step, Ordinary 4 of process 2001.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2004,
                        PluginId = 2004,
                        ProcessId = 2001,
                        Ordinary = 4
                    });
                // Store step, Ordinary 5 of process 2001.
                entity.HasData(
                     new ProcessAdapter
                     {
                         Id = 2005,
                         PluginId = 2005,
                         ProcessId = 2001,
                         Ordinary = 5
                     });

                // Adapters 2006–2010 put plugins 2006–2010 into process 2002 at Ordinary 1 to 5.
                entity.HasData(
                     new ProcessAdapter
                     {
                         Id = 2006,
                         PluginId = 2006,
                         ProcessId = 2002,
                         Ordinary = 1
                     });
                // Translate step, Ordinary 2 of process 2002.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2007,
                        PluginId = 2007,
                        ProcessId = 2002,
                        Ordinary = 2
                    });
                // Map step, Ordinary 3 of process 2002.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2008,
                        PluginId = 2008,
                        ProcessId = 2002,
                        Ordinary = 3
                    });
                // Event registration step, Ordinary 4 of process 2002.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2009,
                        PluginId = 2009,
                        ProcessId = 2002,
                        Ordinary = 4
                    });
                // Store step, Ordinary 5 of process 2002.
                entity.HasData(
                     new ProcessAdapter
                     {
                         Id = 2010,
                         PluginId = 2010,
                         ProcessId = 2002,
                         Ordinary = 5
                     });

                // Adapters 2011–2015 put plugins 2011–2015 into process 2003 at Ordinary 1 to 5.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2011,
                        PluginId = 2011,
                        ProcessId = 2003,
                        Ordinary = 1
                    });
                // Translate step, Ordinary 2 of process 2003.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2012,
                        PluginId = 2012,
                        ProcessId = 2003,
                        Ordinary = 2
                    });
                // Map step, Ordinary 3 of process 2003.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2013,
                        PluginId = 2013,
                        ProcessId = 2003,
                        Ordinary = 3
                    });
                // Event registration step, Ordinary 4 of process 2003.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2014,
                        PluginId = 2014,
                        ProcessId = 2003,
                        Ordinary = 4
                    });
                // Store step, Ordinary 5 of process 2003.
                entity.HasData(
                     new ProcessAdapter
                     {
                         Id = 2015,
                         PluginId = 2015,
                         ProcessId = 2003,
                         Ordinary = 5
                     });

                // Plugin 7 again, this time first in the ProcessID payout process. PluginId may
                // repeat across processes, while the adapter Id stays unique.
                entity.HasData(
            new ProcessAdapter
            {
                Id = 2016,
                PluginId = 7,
                ProcessId = (int)ProcessID.ALBEVEXPayOut,
                Ordinary = 1
            });
                // Plugin 8 second in the ProcessID payout process.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 2017,
                        PluginId = 8,
                        ProcessId = (int)ProcessID.ALBEVEXPayOut,
                        Ordinary = 2
                    });
                // Plugin 9 third and last in the ProcessID payout process.
                entity.HasData(
            new ProcessAdapter
            {
                Id = 2018,
                PluginId = 9,
                ProcessId = (int)ProcessID.ALBEVEXPayOut,
                Ordinary = 3
            });
                #endregion
                #region KW
                // KW adapters 1001–1025 match their plugin Ids one to one and take ProcessId from
                // ProcessID members, five adapters per member.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1001,
                       PluginId = 1001,
                       ProcessId = (int)ProcessID.ActivationKuwait,
                       Ordinary = 1
                   });

                // Translate step, Ordinary 2 of the activation process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1002,
                       PluginId = 1002,
                       ProcessId = (int)ProcessID.ActivationKuwait,
                       Ordinary = 2
                   });
                // Map step, Ordinary 3 of the activation process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1003,
                       PluginId = 1003,
                       ProcessId = (int)ProcessID.ActivationKuwait,
                       Ordinary = 3
                   });
                // Event registration step, Ordinary 4 of the activation process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1004,
                       PluginId = 1004,
                       ProcessId = (int)ProcessID.ActivationKuwait,
                       Ordinary = 4
                   });
                // Store step, Ordinary 5 of the activation process.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 1005,
                        PluginId = 1005,
                        ProcessId = (int)ProcessID.ActivationKuwait,
                        Ordinary = 5
                    });


                // Adapters 1006–1010 number plugins 1006–1010 as 1 to 5 in
                // ProcessID.SpecialNumberKuwait.
                entity.HasData(
            new ProcessAdapter
            {
                Id = 1006,
                PluginId = 1006,
                ProcessId = (int)ProcessID.SpecialNumberKuwait,
                Ordinary = 1
            });

                // Translate step, Ordinary 2 of the special-number process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1007,
                       PluginId = 1007,
                       ProcessId = (int)ProcessID.SpecialNumberKuwait,
                       Ordinary = 2
                   });
                // Map step, Ordinary 3 of the special-number process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1008,
                       PluginId = 1008,
                       ProcessId = (int)ProcessID.SpecialNumberKuwait,
                       Ordinary = 3
                   });
                // Event registration step, Ordinary 4 of the special-number process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1009,
                       PluginId = 1009,
                       ProcessId = (int)ProcessID.SpecialNumberKuwait,
                       Ordinary = 4
                   });
                // Store step, Ordinary 5 of the special-number process.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 1010,
                        PluginId = 1010,
                        ProcessId = (int)ProcessID.SpecialNumberKuwait,
                        Ordinary = 5
                    });


                // Adapters 1011–1015 number plugins 1011–1015 as 1 to 5 in
                // ProcessID.SubscriptionPlanKuwait.
                entity.HasData(
        new ProcessAdapter
        {
            Id = 1011,
            PluginId = 1011,
            ProcessId = (int)ProcessID.SubscriptionPlanKuwait,
            Ordinary = 1
        });

                // Translate step, Ordinary 2 of the subscription-plan process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1012,
                       PluginId = 1012,
                       ProcessId = (int)ProcessID.SubscriptionPlanKuwait,
                       Ordinary = 2
                   });
                // Map step, Ordinary 3 of the subscription-plan process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1013,
                       PluginId = 1013,
                       ProcessId = (int)ProcessID.SubscriptionPlanKuwait,
                       Ordinary = 3
                   });
                // Event registration step, Ordinary 4 of the subscription-plan process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1014,
                       PluginId = 1014,
                       ProcessId = (int)ProcessID.SubscriptionPlanKuwait,
                       Ordinary = 4
                   });
                // Store step, Ordinary 5 of the subscription-plan process.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 1015,
                        PluginId = 1015,
                        ProcessId = (int)ProcessID.SubscriptionPlanKuwait,
                        Ordinary = 5
                    });



                // Adapters 1016–1020 number plugins 1016–1020 as 1 to 5 in ProcessID.VASKuwait.
                entity.HasData(
        new ProcessAdapter
        {
            Id = 1016,
            PluginId = 1016,
            ProcessId = (int)ProcessID.VASKuwait,
            Ordinary = 1
        });

                // Translate step, Ordinary 2 of the VAS process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1017,
                       PluginId = 1017,
                       ProcessId = (int)ProcessID.VASKuwait,
                       Ordinary = 2
                   });
                // Map step, Ordinary 3 of the VAS process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1018,
                       PluginId = 1018,
                       ProcessId = (int)ProcessID.VASKuwait,
                       Ordinary = 3
                   });
                // Event registration step, Ordinary 4 of the VAS process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1019,
                       PluginId = 1019,
                       ProcessId = (int)ProcessID.VASKuwait,
                       Ordinary = 4
                   });
                // Store step, Ordinary 5 of the VAS process.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 1020,
                        PluginId = 1020,
                        ProcessId = (int)ProcessID.VASKuwait,
                        Ordinary = 5
                    });

                // Adapters 1021–1025 number plugins 1021–1025 as 1 to 5 in
                // ProcessID.DealerCommissionKuwait.
                entity.HasData(
new ProcessAdapter
{
    Id = 1021,
    PluginId = 1021,
    ProcessId = (int)ProcessID.DealerCommissionKuwait,
    Ordinary = 1
});

                // Translate step, Ordinary 2 of the dealer-commission process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1022,
                       PluginId = 1022,
                       ProcessId = (int)ProcessID.DealerCommissionKuwait,
                       Ordinary = 2
                   });
                // Map step, Ordinary 3 of the dealer-commission process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1023,
                       PluginId = 1023,
                       ProcessId = (int)ProcessID.DealerCommissionKuwait,
                       Ordinary = 3
                   });
                // Event registration step, Ordinary 4 of the dealer-commission process.
                entity.HasData(
                   new ProcessAdapter
                   {
                       Id = 1024,
                       PluginId = 1024,
                       ProcessId = (int)ProcessID.DealerCommissionKuwait,
                       Ordinary = 4
                   });
                // Store step, Ordinary 5 of the dealer-commission process.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 1025,
                        PluginId = 1025,
                        ProcessId = (int)ProcessID.DealerCommissionKuwait,
                        Ordinary = 5
                    });
                // Adapter 21 puts plugin 21 alone in process 5.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 21,
                        PluginId = 21,
                        ProcessId = 5,
                        Ordinary = 1
                    });

                // No adapter has Id 22. From here the adapter Id runs one above its PluginId: 23
                // to 22, 24 to 23, 25 to 24.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 23,
                        PluginId = 22,
                        ProcessId = 6,
                        Ordinary = 1
                    });

                // Plugin 23 second in process 6.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 24,
                        PluginId = 23,
                        ProcessId = 6,
                        Ordinary = 2
                    });

                // Plugin 24 third and last in process 6.
                entity.HasData(
                    new ProcessAdapter
                    {
                        Id = 25,
                        PluginId = 24,
                        ProcessId = 6,
                        Ordinary = 3
                    });
                #endregion

            });
            // Four task statuses with Ids 1 to 4; the Name strings are stored exactly as written.
            modelBuilder.Entity<Domain.Models.TaskStatus>(entity =>
            {
                entity.HasData(

                    new Domain.Models.TaskStatus
                    {
                        Id = 1,
                        Name = "Pending"
                    });
                entity.HasData(

                    new Domain.Models.TaskStatus
                    {
                        Id = 2,
                        Name = "Processing"
                    });
                entity.HasData(
                    new Domain.Models.TaskStatus
                    {
                        Id = 3,
                        Name = "Completed"
                    });
                entity.HasData(
                    new Domain.Models.TaskStatus
                    {
                        Id = 4,
                        Name = "Faield"
                    });
            });

        }
        /// <summary>
        /// Builds the three KW payout paths the same way as the inline default paths: normalized
        /// baseSorce, project folder, build folder, assembly name. Plugins 22, 23 and 24 store
        /// them.
        /// </summary>
        private static void SetDLLPayoutKuwait(string baseSorce, out string PayDataFetchKWDLL, out string InsertPayoutKWDLL, out string ProcessPaymentKWDLL)
        {
            // From C:\work\repo this yields C:/work/repo/<project>.KW/bin/.../<assembly>.KW.dll.
            PayDataFetchKWDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.KW.dll";
            InsertPayoutKWDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.PayoutManager.InsertPayout.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.PayoutManager.InsertPayout.KW.dll";
            ProcessPaymentKWDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.PayoutManager.ProcessPayment.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.PayoutManager.ProcessPayment.KW.dll";
        }
        /// <summary>
        /// Fills the twenty-five KW data-manager paths, five per record kind. C# requires every out
        /// parameter to be assigned before return, and each line below assigns one. The parameter
        /// order differs from the Plugin Id order, so each value reaches its row by name, not by
        /// position.
        /// </summary>
        private static void SetDLLDataMangerKuwait(string baseSorce, out string ActivationFetchDLL, out string ActivationMapDLL, out string ActivationEventRegistrationDLL, out string ActivationStoreDLL, out string ActivationTranslateDLL, out string SpecialNumberFetchDLL, out string SpecialNumberMapDLL, out string SpecialNumberEventRegistrationDLL, out string SpecialNumberStoreDLL, out string SpecialNumberTranslateDLL, out string SubscriptionPlanFetchDLL, out string SubscriptionPlanMapDLL, out string SubscriptionPlanEventRegistrationDLL, out string SubscriptionPlanStoreDLL, out string SubscriptionPlanTranslateDLL, out string VASFetchDLL, out string VASMapDLL, out string VASEventRegistrationDLL, out string VASStoreDLL, out string VASTranslateDLL, out string DealerCommissionFetchDLL, out string DealerCommissionMapDLL, out string DealerCommissionEventRegistrationDLL, out string DealerCommissionStoreDLL, out string DealerCommissionTranslateDLL)
        {
            // Fetch, map, event registration and store folders are named Kind then step, for
            // example ActivationFetch.KW.
            ActivationFetchDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.ActivationFetch.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.ActivationFetch.KW.dll";
            ActivationMapDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.ActivationMap.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.ActivationMap.KW.dll";
            ActivationEventRegistrationDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.ActivationEventRegistration.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.ActivationEventRegistration.KW.dll";
            ActivationStoreDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.ActivationStore.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.ActivationStore.KW.dll";
            // Translate folders put the step first, as in TranslateActivation.KW; the same holds
            // for the four later translate paths.
            ActivationTranslateDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.TranslateActivation.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateActivation.KW.dll";
            SpecialNumberFetchDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberFetch.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberFetch.KW.dll";
            SpecialNumberMapDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberMap.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberMap.KW.dll";
            SpecialNumberEventRegistrationDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberEventRegistration.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberEventRegistration.KW.dll";
            SpecialNumberStoreDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberStore.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SpecialNumberStore.KW.dll";
            SpecialNumberTranslateDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.TranslateSpecialNumber.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateSpecialNumber.KW.dll";
            SubscriptionPlanFetchDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanFetch.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanFetch.KW.dll";
            SubscriptionPlanMapDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanMap.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanMap.KW.dll";
            SubscriptionPlanEventRegistrationDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanEventRegistration.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanEventRegistration.KW.dll";
            SubscriptionPlanStoreDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanStore.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.SubscriptionPlanStore.KW.dll";
            SubscriptionPlanTranslateDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.TranslateSubscriptionPlan.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateSubscriptionPlan.KW.dll";
            VASFetchDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.VASFetch.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.VASFetch.KW.dll";
            VASMapDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.VASMap.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.VASMap.KW.dll";
            VASEventRegistrationDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.VASEventRegistration.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.VASEventRegistration.KW.dll";
            VASStoreDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.VASStore.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.VASStore.KW.dll";
            VASTranslateDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.TranslateVAS.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateVAS.KW.dll";
            DealerCommissionFetchDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionFetch.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionFetch.KW.dll";
            DealerCommissionMapDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionMap.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionMap.KW.dll";
            DealerCommissionEventRegistrationDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionEventRegistration.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionEventRegistration.KW.dll";
            DealerCommissionStoreDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionStore.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.DealerCommissionStore.KW.dll";
            DealerCommissionTranslateDLL = baseSorce.Replace("\\", "/") + "/EVBERO.CommissionEngine.Plugins.DataManager.TranslateDealerCommission.KW/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateDealerCommission.KW.dll";
        }
        /// <summary>
        /// Returns fifteen paths that start with '/' and never reads baseSorce. The base directory
        /// reaches these plugins only through the BasePath that Seed sets on each row.
        /// </summary>
        private static void SetDLLDataMangegerAlbevex(string baseSorce, out string OrderHistoryFetchDLL, out string OrderHistoryMapDLL, out string OrderHistoryEventRegistrationDLL, out string OrderHistoryEventStoreDLL, out string TranslateOrderHistoryDLL, out string PaymentHistoryFetchDLL, out string PaymentHistoryMapDLL, out string PaymentHistoryEventRegistrationDLL, out string PaymentHistoryEventStoreDLL, out string TranslatePaymentHistoryDLL, out string UpgradeHistoryFetchDLL, out string UpgradeHistoryMapDLL, out string UpgradeHistoryEventRegistrationDLL, out string UpgradeHistoryEventStoreDLL, out string TranslateUpgradeHistoryDLL)
        {
            // A relative path such as this one becomes a full location only when joined with
            // BasePath, for example C:/work/repo followed by this string.
            OrderHistoryFetchDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryFetch/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryFetch.dll";
            OrderHistoryMapDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryMap/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryMap.dll";
            OrderHistoryEventRegistrationDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryEventRegistration/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryEventRegistration.dll";
            OrderHistoryEventStoreDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryEventStore/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.OrderHistoryEventStore.dll";
            TranslateOrderHistoryDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.TranslateOrderHistory/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateOrderHistory.dll";
            PaymentHistoryFetchDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryFetch/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryFetch.dll";
            PaymentHistoryMapDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryMap/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryMap.dll";
            PaymentHistoryEventRegistrationDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryEventRegistration/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryEventRegistration.dll";
            PaymentHistoryEventStoreDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryEventStore/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.PaymentHistoryEventStore.dll";
            TranslatePaymentHistoryDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.TranslatePaymentHistory/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslatePaymentHistory.dll";
            UpgradeHistoryFetchDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryFetch/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryFetch.dll";
            UpgradeHistoryMapDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryMap/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryMap.dll";
            UpgradeHistoryEventRegistrationDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryEventRegistration/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryEventRegistration.dll";
            UpgradeHistoryEventStoreDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryEventStore/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.UpgradeHistoryEventStore.dll";
            TranslateUpgradeHistoryDLL = "/EVBERO.CommissionEngine.Plugins.DataManager.TranslateUpgradeHistory/bin/Debug/net6.0/EVBERO.CommissionEngine.Plugins.DataManager.TranslateUpgradeHistory.dll";
        }
    }
}

/*
 * Writes the commission administration page: a three-level accordion of cycles, each cycle's
 * schemas and each schema's elements, plus a suspensions modal and a schema-history modal, all
 * bound to the AngularJS controller MainCtrl. The same method registers a "scripts" section that
 * holds that controller. The controller builds endpoint addresses from ViewBag.API_URLs, puts
 * ViewBag.API_Key in an 'api-key' header and POSTs for its lookup lists at start-up. Cycles load
 * on start, a cycle's schemas load each time its heading is clicked, and each successful save
 * reloads that level. An unsaved item carries id 0 at index 0 of its list, and the add, cancel and
 * save logic depends on both.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Mvc.TagHelpers;
    using EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Routing;
    using global::Microsoft.Extensions.Configuration;
    using global::Microsoft.Extensions.DependencyInjection;
    using global::Microsoft.Extensions.Hosting;
    using global::Microsoft.Extensions.Logging;

    #line hidden
    internal sealed partial class Views_Home_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page in one pass: each WriteLiteral appends a fixed chunk of markup and each
        /// Write appends an HTML-encoded value, so the order of calls is the order of the output.
        /// Chunks are cut at arbitrary points, even inside a tag or attribute name ("glyphi"
        /// followed by "con"), so neighbouring chunks must stay together and in order. The scripts
        /// section body is only registered here through DefineSection; the layout emits it wherever
        /// it renders that section, not at this point in the body.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // ViewBag writes into ViewData, which the layout rendering around this view reads from
            // the same context, so the title is set before any body output is produced.
            ViewBag.Title = "Home Page";
            // Used only as label text, in the element "Value" and "Max Weight" labels further
            // down, where it renders as "Value (OMR)". It does not touch the numbers bound to
            // element.weight or element.maxWeight, and the controller never sees it.
            string Currency = "OMR";

            // Opens the element that carries ng-controller="MainCtrl", so every binding down to
            // the closing div, the modals and the partial included, resolves against that
            // controller's scope. cg-busy watches promiseCycles, which getCycles assigns, so the
            // overlay covers the list only while the cycle list request is pending. Clicking a
            // cycle heading calls getCycleSchemas on every click, opening or closing, so the
            // schema list is fetched again each time. Element ids are built from cycle.id, so an
            // unsaved cycle produces ids such as collapse-cycle-0.
            WriteLiteral(@"<div class=""page-container"" ng-controller=""MainCtrl"" cg-busy=""promiseCycles"">
    <fieldset>
        <legend>
            <span class=""glyphicon glyphicon-refresh""></span>
            Commission Cycles
            <button class=""btn btn-success btn-xs pull-right"" ng-click='addNewCycle()'><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Cycle</button>
        </legend>
        <div class=""panel-group"" id=""accordionCycles"" role=""tablist"" aria-multiselectable=""true"">
            <div class=""panel panel-primary"" ng-repeat=""cycle in Cycles"">
                <div class=""panel-heading"" role=""tab"" id=""heading-cycle-{{cycle.id}}"" ng-click=""getCycleSchemas(cycle)"" data-toggle=""collapse"" data-parent=""#accordionCycles"" data-target=""#collapse-cycle-{{cycle.id}}"" aria-
                     expanded=""true"" aria-controls=""collapse-cycle-{{cycle.id}}"">
                    <h4 ng-if=""!cycle.name"" class=""panel-title"">
                        New Cycle
                        <span class=""glyphi");
            // The ng-class expression compares the interpolated cycle.id with 0, so only the
            // unsaved cycle (id 0) gets the "in" class and renders already expanded right after
            // addNewCycle inserts it. Each cycle gets its own ng-form named cycleForm plus its id,
            // and both Save buttons disable themselves through that name's $invalid. Required
            // inputs in one cycle therefore block only that cycle's Save.
            WriteLiteral(@"con glyphicon-option-horizontal pull-right""></span>
                    </h4>
                    <h4 ng-if=""cycle.name"" class=""panel-title"">
                        {{cycle.name}}
                        <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                    </h4>
                </div>
                <div id=""collapse-cycle-{{cycle.id}}"" ng-class=""{'panel-collapse collapse in':{{cycle.id}}==0}"" class=""panel-collapse collapse"" role=""tabpanel"" aria-labelledby=""heading-cycle-{{cycle.id}}"">
                    <div class=""form-group"" ng-form isolate-form name=""cycleForm{{cycle.id}}"">
                        <div class=""panel-body"" cg-busy=""addEditCyclePromise"">
                            <fieldset>
                                <legend>
                                    <span class=""glyphicon glyphicon glyphicon-info-sign""></span> Basic Info
                                    <span style=""float:right"">
                                        <input type=""" );
            // The Active checkbox binds cycle.isEnabled; addNewCycle seeds it true, so a new cycle
            // starts checked. The Cycle Name input below is required, and its $error.required flag
            // drives the red star and makes cycleForm invalid while the field is empty.
            WriteLiteral(@"checkbox"" name=""chkIsCycleEnabled"" ng-model=""cycle.isEnabled"" /> Active
                                    </span>
                                </legend>

                                <div class=""row"">
                                    <div class=""col-md-6"">
                                        <div class=""form-group"">
                                            <label for=""txtName"">Cycle Name</label>
                                            <div class=""row"">
                                                <div class=""col-md-11"">
                                                    <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtName-' + cycle.id }}"" placeholder=""Cycle Name"" ng-model=""cycle.name"" name=""inputName"" required>
                                                </div>
                                                <div class=""col-md-1"" style=""padding:0px"">
                                                    <span class=""error"" style=""color:red; vertical");
            // Cycle name and foreign name are both required, so cycleForm stays invalid until both
            // hold text, and every Save button for the cycle stays disabled until then. The ids
            // are built with ng-attr-id from the cycle id so each repeated cycle gets distinct
            // input ids.
            WriteLiteral(@"-align: -webkit-baseline-middle"" ng-show=""cycleForm{{cycle.id}}.inputName.$error.required"">*</span>
                                                </div>
                                            </div>
                                        </div>
                                    </div>
                                    <div class=""col-md-6"">
                                        <div class=""form-group"">
                                            <label for=""txtForeignName"">Name (Other Language)</label>
                                            <div class=""row"">
                                                <div class=""col-md-11"">
                                                    <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtForeignName-' + cycle.id }}"" placeholder=""Foreign Name"" ng-model=""cycle.foreignName"" name=""inputForeignName"" required>
                                                </div>
                                                <div class=""co");
            // The Sales Type select lists CommissionCycleMerited, which the POST to the
            // GetAvailableHierarchyTypes endpoint fills, and stores the chosen entry's id in
            // cycle.channelMemberSalesType. Its ng-change calls updateChannelMemberTypeData, which
            // fetches the channel member types for that sales type into
            // cycle.channelMemberTypeData. The Channel Member Type select below reads its options
            // from there.
            WriteLiteral(@"l-md-1"" style=""padding:0px"">
                                                    <span class=""error"" style=""color: red; vertical-align: -webkit-baseline-middle"" ng-show=""cycleForm{{cycle.id}}.inputForeignName.$error.required"">*</span>
                                                </div>
                                            </div>
                                        </div>
                                    </div>

                                </div>
                                <div class=""row"">
                                    <div class=""col-md-6"">
                                        <div class=""form-group"">
                                            <label for=""ddlCycleSalesType"">Sales Type</label>
                                            <div class=""row"">
                                                <div class=""col-md-8"">
                                                    <select class=""form-control input-sm"" id=""ddlCycleSalesType"" ng-model=""cycle.channelMe");
            // The Channel Member Type options come from the cycle's own channelMemberTypeData.
            // getCycles fills it for loaded cycles and updateChannelMemberTypeData fills it when
            // the sales type changes. Both are asynchronous, so the list is empty until the
            // response arrives. A cycle made by addNewCycle has no such data until a sales type is
            // picked.
            WriteLiteral(@"mberSalesType"" style=""display:inline;"" ng-options=""value.id as value.displayName for (key, value) in CommissionCycleMerited"" ng-change=""updateChannelMemberTypeData(cycle)"">
                                                    </select>
                                                </div>
                                            </div>
                                        </div>
                                        <div class=""form-group"">
                                            <label for=""ddlCycleChannelType"">Channel Member Type</label>
                                            <div class=""row"">
                                                <div class=""col-md-8"">
                                                    <select class=""form-control input-sm"" id=""ddlCycleChannelType"" ng-model=""cycle.channelMemberType"" style=""display:inline;"" ng-options=""value.id as value.displayName for (key, value) in cycle.channelMemberTypeData"">
                                                    </sel");
            // Frequency options come from FrequencyesList, filled by the GetFrequencyEnum POST.
            // The select stores the id, so the seeded frequencyID of 1 in a new cycle shows
            // whichever entry has id 1 once the list has loaded.
            WriteLiteral(@"ect>
                                                </div>
                                            </div>
                                        </div>
                                    </div>
                                </div>
                            </fieldset>
                            <br />
                            <fieldset>
                                <legend>
                                    <span class=""glyphicon glyphicon-time""></span> Time Settings
                                </legend>
                                <div class=""row"">
                                    <div class=""col-md-2"">
                                        <div class=""form-group"">
                                            <label for=""ddlFrequency"">Frequency</label>
                                            <select class=""form-control input-sm"" id=""ddlFrequency"" ng-model=""cycle.frequencyID"" ng-options=""value.id as value.name for (key, value) in FrequencyesList"">
");
            // Cycle Type options come from CycleTypesList, filled by the GetCycleTypeEnum POST. As
            // with frequency, addNewCycle seeds cycleTypeID 1, which selects the entry whose id is
            // 1.
            WriteLiteral(@"                                            </select>
                                        </div>
                                    </div>
                                    <div class=""col-md-2"">
                                        <div class=""form-group"">
                                            <label for=""ddlCycleType"">Cycle Type</label>
                                            <select class=""form-control input-sm"" id=""ddlCycleType"" ng-model=""cycle.cycleTypeID"" ng-options=""value.id as value.name for (key, value) in CycleTypesList"">
");
            // A number input, so AngularJS keeps a number, or null when emptied, in the bound
            // model rather than a string. Its label says the value is in days.
            WriteLiteral(@"                                            </select>
                                        </div>
                                    </div>
                                    <div class=""col-md-3"">
                                        <div class=""form-group"">
                                            <label for=""numLateness"">Delay (in Days)</label>
                                            <input type=""number"" class=""form-control  input-sm"" id=""numLateness"" placeholder=""Lateness"" title=""Help text shold be here bla bla bla."" ng-model=""cycle.lateness"">
                                        </div>
                                    </div>
                                    <div class=""col-md-1""></div>
                                    <div class=""col-md-2"">
                                        <div class=""form-group"">
                                            <label for=""timeExecTime"">Execution Time</label>
                                            <div class=""dropdown"">
  ");
            // The Execution Time text input and the datetimepicker inside the dropdown are bound
            // to the same cycle.executionTimeString, so typing and picking both update one value.
            // getTimePickerConfig starts the picker on the hour view and stops at minutes. It
            // passes '#timeExecutionTime' as the dropdownSelector, which ties the picker to the
            // anchor with that id. globalResources.formats.NGTimePicker sets the string format
            // written to the model. New cycles start at '12:00 AM'.
            WriteLiteral(@"                                              <a class=""dropdown-toggle"" id=""timeExecutionTime"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                    <div class=""input-group"">
                                                        <input type=""text"" class=""form-control"" data-ng-model=""cycle.executionTimeString""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                    </div>
                                                </a>
                                                <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                    <datetimepicker data-ng-model=""cycle.executionTimeString"" data-datetimepicker-config=""getTimePickerConfig('#timeExecutionTime')"" />
                                                </ul>
                                            </div>
");
            // This Save appears only for saved cycles (id > 0); the Save at the foot of the cycle
            // panel covers id <= 0. Both call saveCycle, which posts to UpdateCycle or AddCycle
            // according to the id, and both are disabled while cycleForm is invalid.
            WriteLiteral(@"                                        </div>
                                    </div>

                                </div>

                                <div class=""row"">
                                    <div class=""col-md-8"">
                                    </div>
                                    <div class=""col-md-4"">
                                        <button class=""btn btn-primary pull-right"" ng-disabled=""cycleForm{{cycle.id}}.$invalid""
                                                ng-if=""cycle.id >0"" ng-click=""saveCycle(cycle)"">
                                            <span class=""glyphicon glyphicon-floppy-disk"" aria-hidden=""true""></span> Save
                                        </button>
                                    </div>

                                </div>
                            </fieldset>

                            <br />
                            <fieldset>
                                <legend>
                         ");
            // New Schema calls addCycleSchema, which inserts a blank schema at index 0 only when
            // the list is empty or the first schema is already saved, so one cycle never holds two
            // unsaved schemas. The red notice shows while cycle.schemas is empty. For a loaded
            // cycle that is also the case before its heading has been clicked, because schemas
            // arrive only through getCycleSchemas. The inner accordion's cg-busy follows
            // promiseSchemas from that call.
            WriteLiteral(@"           <span class=""glyphicon glyphicon-cog""></span> Schemas
                                    <button class=""btn btn-success btn-xs pull-right"" ng-click=""addCycleSchema(cycle)""><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Schema</button>
                                </legend>
                                <div class=""col-md-5"" ng-if=""cycle.schemas.length == 0"" style=""color: red"">
                                    <label class='control-label'>
                                        You must create at least one schema to add new cycle.
                                    </label>
                                </div>

                                <div class=""panel-group"" id=""accordionSchemas-{{cycle.id}}"" role=""tablist"" aria-multiselectable=""true"" cg-busy=""promiseSchemas"">
                                    <div class=""panel panel-info"" ng-repeat=""schema in cycle.schemas"">

                                        <div class=""panel-heading"" role=""tab"" id=");
            // data-parent points at this cycle's schema accordion, so Bootstrap's collapse closes
            // the other open schemas of the same cycle when one is opened. The heading click also
            // calls schemaItemSelected with the schema.
            WriteLiteral(@"""heading-schema-{{schema.id}}"" data-toggle=""collapse"" data-parent=""#accordionSchemas-{{cycle.id}}"" data-target=""#collapse-schema-{{schema.id}}"" aria-expanded=""true"" ng-click=""schemaItemSelected(schema)""
                                             aria-controls=""collapse-schema-{{schema.id}}"">

                                            <h4 ng-if=""!schema.name"" class=""panel-title ng-binding"">
                                                New Schema
                                                <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                                            </h4>
                                            <h4 ng-if=""schema.name"" class=""panel-title"">
                                                {{schema.name}}
                                                <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                                            </h4>
                                        </div>
                   ");
            // As with cycles, the interpolated id compared with 0 adds "in" only to the unsaved
            // schema, so a freshly added schema opens expanded. Each schema has its own ng-form
            // named schemaForm plus its id, which both Save Schema buttons check. The Active
            // checkbox binds schema.active, seeded true by addCycleSchema.
            WriteLiteral(@"                     <div id=""collapse-schema-{{schema.id}}"" class=""panel-collapse collapse"" ng-class=""{'in':{{schema.id}}==0}"" role=""tabpanel"" aria-labelledby=""heading-schema-{{schema.id}}"">
                                            <div class=""form-group"" ng-form isolate-form name=""schemaForm{{schema.id}}"">

                                                <div class=""panel-body"" cg-busy=""addEditSchemaPromise"">
                                                    <fieldset>
                                                        <legend>
                                                            <span class=""glyphicon glyphicon glyphicon-info-sign""></span> Basic Info
                                                            <span style=""float:right"">  <input type=""checkbox"" id=""chkIsSchemaActive"" ng-model=""schema.active"" /> Active </span>
                                                        </legend>
                                                        <div class=""row"">
                  ");
            // Left column of the schema's Basic Info: name, type, notification, and the two pairs
            // of date pickers. The right column holds the foreign name and the update reason.
            WriteLiteral(@"                                          <div class=""col-md-6"">


                                                                <div class=""form-group"">
                                                                    <label for=""txtSName"">Schema Name</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-11"">
                                                                            <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtSName-' + schema.id }}"" placeholder=""Schema Name"" ng-model=""schema.name"" name=""inputSchemaName"" required>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color:red; vertical");
            // Schema Type stores the chosen CalculationSpecifications id in
            // schema.calculationSpecificationID, seeded 1 for new schemas. defineElementRules uses
            // that same id to pick the matching entry in RulesFields, so changing the type changes
            // which condition and action fields the rule builder offers for the schema's elements.
            WriteLiteral(@"-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.id}}.inputSchemaName.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                                <div class=""form-group"">
                                                                    <label for=""ddlSchemaCalcSpecs"">Schema Type</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <select class=""form-control input-sm"" id=""ddlSchemaCalcSpecs"" ng-model=""schema.calculationSpecificationID"" ng-options=""value.id as value.description for (key, value) in CalculationSpecifications"">
");
            WriteLiteral(@"                                                                            </select>
                                                                        </div>
                                                                    </div>
                                                                </div>
");
            WriteLiteral("\r\n");
            // The Notification Message select lists NotificationIds, written straight into the
            // script from ViewBag. It stores the chosen id in schema.notificationId, which
            // addCycleSchema seeds with an empty string. The select carries no required attribute,
            // so an empty choice does not disable Save Schema.
            WriteLiteral(@"                                                                <div class=""form-group"">
                                                                    <label for=""notificationSelect"">Notification Message</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <select class=""form-control input-sm"" id=""notificationSelect"" ng-model=""schema.notificationId"" ng-options=""value.id as value.name for (key, value) in NotificationIds"">
                                                                            </select>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""erro");
            WriteLiteral(@"r"" style=""color: red;vertical-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.id}}.inputSchemaMessage.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
");
            // Both the text input and the datetimepicker bind schema.activationApplicableFrom.
            // getCycleSchemas turns each non-null date from the server into a zero-padded
            // month/day/year string before the schema is bound. A date on the fifth of March
            // therefore shows as 03/05 followed by the four-digit year. Values typed or picked
            // here go back to the server in whatever form the model then holds.
            WriteLiteral(@"                                                                <div class=""form-group"">
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <label for=""dateApplicableFrom"">Activation Applicable From</label>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-11"">
                                                                                    <div class=""dropdown"">
                                                                                        <a class=""dropdown-toggle"" id=""dateApplicableFrom"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                            <div");
            // getDatetimePickerConfig sets minView 'day', so the picker stops at day selection and
            // never asks for a time. It writes the model in the
            // globalResources.formats.NGDatePicker format, and the selector string is passed
            // through as the picker's dropdownSelector.
            WriteLiteral(@" class=""input-group"">
                                                                                                <input type=""text"" class=""form-control"" data-ng-model=""schema.activationApplicableFrom""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                            </div>
                                                                                        </a>
                                                                                        <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                            <datetimepicker data-ng-model=""schema.activationApplicableFrom"" data-datetimepicker-config=""getDatetimePickerConfig('#dateActivationApplicableFrom')"" />
                                                                                        </ul>
                                            ");
            // Right half of the activation pair: the same dropdown and picker arrangement, bound
            // to schema.activationApplicableTo.
            WriteLiteral(@"        </div>
                                                                                </div>
                                                                            </div>
                                                                        </div>
                                                                        <div class=""col-md-6"">
                                                                            <div class=""form-group"">
                                                                                <label for=""dateApplicableTo"">Activation Applicable To</label>
                                                                                <div class=""row"">
                                                                                    <div class=""col-md-11"">
                                                                                        <div class=""dropdown"">
                                                              ");
            // Input and picker share schema.activationApplicableTo, which getCycleSchemas
            // reformats to the same month/day/year string when it is non-null.
            WriteLiteral(@"                              <a class=""dropdown-toggle"" id=""dateActivationApplicableTo"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                                <div class=""input-group"">
                                                                                                    <input type=""text"" class=""form-control"" data-ng-model=""schema.activationApplicableTo""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                                </div>
                                                                                            </a>
                                                                                            <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                                <datetimepicker data-n");
            WriteLiteral(@"g-model=""schema.activationApplicableTo"" data-datetimepicker-config=""getDatetimePickerConfig('#dateActivationApplicableTo')"" />
                                                                                            </ul>
                                                                                        </div>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                                <div class=""form-group"">
                                                                    <div class=""row"">
                                ");
            // Second date pair, bound to schema.applicableFrom and schema.applicableTo.
            // addCycleSchema seeds both with null, and getCycleSchemas converts only non-null
            // values. A schema with no applicability dates therefore shows empty inputs rather
            // than a parsed epoch date.
            WriteLiteral(@"                                        <div class=""col-md-6"">
                                                                            <label for=""dateApplicableFrom"">Applicable From</label>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-11"">
                                                                                    <div class=""dropdown"">
                                                                                        <a class=""dropdown-toggle"" id=""dateApplicableFrom"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                            <div class=""input-group"">
                                                                                                <input type=""text"" class=""form-control"" data-ng-model=""schema.applicableFrom""><span class=""input-grou");
            // The picker here is configured the same way as the activation pickers, with day as
            // the finest view.
            WriteLiteral(@"p-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                            </div>
                                                                                        </a>
                                                                                        <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                            <datetimepicker data-ng-model=""schema.applicableFrom"" data-datetimepicker-config=""getDatetimePickerConfig('#dateApplicableFrom')"" />
                                                                                        </ul>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                              ");
            // Applicable To half of the second pair, bound to schema.applicableTo.
            WriteLiteral(@"                                          </div>
                                                                        <div class=""col-md-6"">
                                                                            <div class=""form-group"">
                                                                                <label for=""dateApplicableTo"">Applicable To</label>
                                                                                <div class=""row"">
                                                                                    <div class=""col-md-11"">
                                                                                        <div class=""dropdown"">
                                                                                            <a class=""dropdown-toggle"" id=""dateApplicableTo"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                                <div class=""input-grou");
            // Shares schema.applicableTo with the picker below, so either control updates the
            // other.
            WriteLiteral(@"p"">
                                                                                                    <input type=""text"" class=""form-control"" data-ng-model=""schema.applicableTo""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                                </div>
                                                                                            </a>
                                                                                            <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                                <datetimepicker data-ng-model=""schema.applicableTo"" data-datetimepicker-config=""getDatetimePickerConfig('#dateApplicableTo')"" />
                                                                                            </ul>
                                                                          ");
            // End of the left column; the right column starts here with the schema's
            // foreign-language name.
            WriteLiteral(@"              </div>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                            </div>
                                                            <div class=""col-md-6"">
                                                                <div class=""form-group"">
                                                                    <label for=""txtSForeignName"">Name (Other Language)</label>
                                                                    <div class=""row"">
                                                     ");
            // Foreign name is required, so schemaForm stays invalid and both Save Schema buttons
            // stay disabled until it holds text.
            WriteLiteral(@"                   <div class=""col-md-11"">
                                                                            <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtSForeignName-' + schema.id }}"" placeholder=""Foreign Name"" ng-model=""schema.foreignName"" name=""inputSchemaForeginName""
                                                                                   required>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color: red; vertical-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.id}}.inputSchemaForeginName.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                ");
            WriteLiteral("                                </div>\r\n");
            // ng-if removes this block, and its required textarea, whenever schema.id is 0. A new
            // schema is not held back by an empty reason, while editing a saved schema needs one
            // before schemaForm becomes valid. The reason travels in schema.updateReason inside
            // the posted schema.
            WriteLiteral(@"                                                                <div class=""form-group"" ng-if=""schema.id > 0"">
                                                                    <label for=""txtUpdateReason"">Update Reason</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-11"">
                                                                            <textarea id=""txtUpdateReason"" placeholder=""enter the update reason"" class=""form-control input-sm"" rows=""3"" ng-model=""schema.updateReason""
                                                                                      name=""inputSchemaUpdateReason"" required></textarea>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                         ");
            // Closes the reason block; the row below holds the schema-level action buttons for
            // saved schemas.
            WriteLiteral(@"                   <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""schemaForm{{schema.id}}.inputSchemaUpdateReason.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                            </div>
                                                        </div>
                                                        <div class=""row"">
                                                            <div class=""col-md-1"">
                                                            </div>
                                                            <div class=""col-md-7""></div>
                                                            <div class=""col-md-4"">
                                                                <div class=""pull-r");
            // The buttons need a saved cycle and a saved schema. Suspensions opens #suspensionsModal
            // through renderSuspensions, which loads the schema's suspension list. View History opens
            // #schemaHistoryModal and calls viewSchemaHistory, which makes this schema the
            // SelectedSchema and works out the widest change row for the table headers. This Save
            // Schema handles existing schemas only. A new schema is saved by the button at the
            // foot of its panel, after the element list.
            WriteLiteral(@"ight"">
                                                                    <button class=""btn btn-info"" data-toggle=""modal"" data-target=""#schemaHistoryModal"" ng-if=""cycle.id>0 && schema.id>0"" ng-click=""viewSchemaHistory(schema)"">
                                                                        View History
                                                                    </button>
                                                                    <button class=""btn btn-warning"" data-toggle=""modal"" data-target=""#suspensionsModal"" ng-if=""cycle.id>0 && schema.id>0"" ng-click=""renderSuspensions(schema)"">Suspensions</button>
                                                                    <button class=""btn btn-success"" ng-if=""cycle.id>0 && schema.id>0"" ng-disabled=""schemaForm{{schema.id}}.$invalid"" ng-click=""saveSchema(schema,cycle)"">Save Schema</button>
                                                                </div>
                                                            </div>
                                                        </div>
                                                    </fieldset>
                                                    <br />
                                                    <fields");
            // New Element calls addSchemaElement, which inserts a blank element at index 0 only
            // when the list is empty or the first element already has a non-blank name and
            // rulesQueries. The red notice shows while commissionElements is empty, which is also
            // the state in which saveSchema refuses to add a new schema.
            WriteLiteral(@"et>
                                                        <legend>
                                                            Elements and Rules
                                                            <button class=""btn btn-success btn-xs pull-right"" ng-click='addSchemaElement(schema)'><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Element</button>
                                                        </legend>

                                                        <div class=""col-md-5"" ng-if=""schema.commissionElements.length==0"" style=""color: red"">
                                                            <label class='control-label'>
                                                                You must create at least one element to add new cycle.
                                                            </label>
                                                        </div>
                                                        <div class=""panel-group"" i");
            // One accordion per schema, keyed by schema.id; data-parent limits the open element
            // panel to one per schema.
            WriteLiteral(@"d=""accordionElements-{{schema.id}}"" role=""tablist"" aria-multiselectable=""true"">
                                                            <div class=""panel panel-success"" ng-repeat=""element in schema.commissionElements"">
                                                                <div class=""panel-heading"" role=""tab"" id=""heading-element-{{element.id}}"" data-toggle=""collapse"" data-parent=""#accordionElements-{{schema.id}}"" data-target=""#collapse-element-{{element.id}}"" aria-
                                                                     expanded=""true"" aria-controls=""collapse-element-{{element.id}}"">
                                                                    <h4 class=""panel-title"" ng-if=""!element.name"">
                                                                        New Element
                                                                    </h4>
                                                                    <h4 class=""panel-title"" ng-if=""element.name"">
           ");
            // The unsaved element (id 0) opens expanded through the same ng-class comparison used
            // for cycles. elementForm plus the element id is the form name that Save Element's
            // ng-disabled checks.
            WriteLiteral(@"                                                             {{element.name}}
                                                                        <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                                                                    </h4>
                                                                </div>
                                                                <div id=""collapse-element-{{element.id}}"" ng-class=""{'panel-collapse collapse in':{{element.id}}==0}"" class=""panel-collapse collapse"" role=""tabpanel"" aria-labelledby=""heading-{{element.id}}"">
                                                                    <div class=""form-group"" ng-form isolate-form name=""elementForm{{element.id}}"">
                                                                        <div class=""panel-body"" cg-busy=""addEditElementPromise"">
                                                                            <div class=""row"">
                        ");
            // Left column: name, sequence, the two flags, the rule builder button and, for saved
            // elements, the update reason.
            WriteLiteral(@"                                                        <div class=""col-md-6"">
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEName"">Name</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtEName-' + element.id }}"" placeholder=""Name"" ng-model=""element.name"" name=""inputElementName"" required>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style");
            // Element name is required and drives the red star, so Save Element stays disabled
            // while the name is empty.
            WriteLiteral(@"=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.id}}.inputElementName.$error.required"">*</span>
                                                                                            </div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEOrdinal"">Sequence</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
 ");
            // ng-model renders element.ordinal over the static value attribute, and
            // addSchemaElement seeds 0. With min="0", entering -1 sets $error.min, AngularJS
            // leaves the model undefined, and elementForm turns invalid until a non-negative
            // number is entered.
            WriteLiteral(@"                                                                                               <input class=""form-control"" type=""number"" id=""txtEOrdinal"" value=""0"" ng-model=""element.ordinal"" name=""inputOrdinal"" min=""0"">
                                                                                            </div>
                                                                                            <div class=""col-md-1""></div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.isEssential"" />
                                      ");
            // Both flags start false in addSchemaElement and are sent with the element as
            // isEssential and isHidden.
            WriteLiteral(@"                                                      Mandatory commission element
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.isHidden"" />
                                                                                            Hide from reports
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""f");
            // Define Rules opens #modalRuleBuilder with a static backdrop and keyboard off, so
            // clicking outside or pressing Escape does not close it. defineElementRules runs in
            // the same click. It makes this element and its schema the selected pair and prepares
            // ruleBuilderDataObj, which the modal reads.
            WriteLiteral(@"orm-group"">
                                                                                        <button ng-click=""defineElementRules(cycle, schema, element)"" class=""btn btn-success"" data-toggle=""modal"" data-target=""#modalRuleBuilder"" data-backdrop=""static"" data-keyboard=""false"">
                                                                                            Define Rules
                                                                                        </button>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-if=""element.id > 0"">
                                                                                        <label for=""txtElementUpdateReason"">Update Reason</label>
                                                                                        <div class=""row"">
                                                      ");
            // Shown, and so required, only for saved elements (id > 0). An edit therefore needs a
            // reason before Save Element enables, while a new element does not.
            WriteLiteral(@"                                      <div class=""col-md-11"">
                                                                                                <textarea id=""txtElementUpdateReason"" placeholder=""enter the update reason"" class=""form-control input-sm"" rows=""3"" ng-model=""element.updateReason""
                                                                                                          name=""inputElementUpdateReason"" required></textarea>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.id}}.inputElementUpdateReason.$error.required"">*</span>
                                                            ");
            // Right column: foreign name, value, max weight, multi-evaluation and the notification
            // settings.
            WriteLiteral(@"                                </div>
                                                                                        </div>
                                                                                    </div>
                                                                                </div>
                                                                                <div class=""col-md-6"">
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEForeignName"">Name (Other Language)</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input type=""text"" class=""");
            // The element's foreign name input is required, with its own red star, so both names
            // must be filled before elementForm is valid.
            WriteLiteral("form-control input-sm\" ng-attr-id=\"{{ \'txtEForeignName-\' + element.id }}\" placeholder=\"Foreign Name\" ng-model=\"element.foreignName\"\r\n                                                                                                       name=\"inputElementForeginName\" required>\r\n                                                                                            </div>\r\n                                                                                            <div class=\"col-md-1\" style=\"padding:0px\">\r\n                                                                                                <span class=\"error\" style=\"color: red;vertical-align:-webkit-baseline-middle\" ng-show=\"elementForm{{element.id}}.inputElementForeginName.$error.required\">*</span>\r\n                                                                                            </div>\r\n                                                                                        </div>\r\n                                                      ");
            // The label text embeds the Currency local through Write, so it is HTML-encoded into
            // the page.
            WriteLiteral("                              </div>\r\n                                                                                    <div class=\"form-group\">\r\n                                                                                        <label for=\"txtEWeight\">Value (");
            Write(Currency);
            // Value binds element.weight as a number with min 0, so a negative entry invalidates
            // elementForm the same way the sequence field does. New elements start at 0.
            WriteLiteral(@")</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input class=""form-control"" type=""number"" id=""txtEWeight"" value=""0"" ng-model=""element.weight"" min=""0"" />
                                                                                            </div>
                                                                                            <div class=""col-md-1""></div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""form-group"">
                                                                   ");
            // Max Weight label, again suffixed with the Currency text.
            WriteLiteral("                     <label for=\"txtMaxWeight\">Max Weight (");
            Write(Currency);
            WriteLiteral(@")</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input class=""form-control"" type=""text"" id=""txtMaxWeight""");
            // Writes a value attribute with empty content on the text input. ng-model then renders
            // element.maxWeight over it, and addSchemaElement seeds that as an empty string, so
            // the field is free text.
            BeginWriteAttribute("value", " value=\"", 57585, "\"", 57593, 0);
            EndWriteAttribute();
            // allowMultiEvaluation is a plain flag sent with the element; addSchemaElement does
            // not seed it, so it stays undefined until the box is touched.
            WriteLiteral(@" ng-model=""element.maxWeight"" />
                                                                                            </div>
                                                                                            <div class=""col-md-1""></div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.allowMultiEvaluation"" />
                                                                                            Allow multi evaluation
                                                                                        </label>
  ");
            // The notification controls use ng-show on ShowElementNotificationOptions. The
            // controller sets it to false at start-up, so they stay in the DOM but hidden. The
            // checkbox's static checked attribute gives way to ng-model on
            // element.enableNotifications, which addSchemaElement seeds false.
            WriteLiteral(@"                                                                                  </div>
                                                                                    <div class=""checkbox"" ng-show=""ShowElementNotificationOptions"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" checked ng-model=""element.enableNotifications"" />
                                                                                            Enable instant notifications
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-show=""ShowElementNotificationOptions"">
                                                           ");
            // Notification Type lists NotificationEventList and stores the event id. It is
            // disabled until enableNotifications is ticked. New elements take
            // NotificationEventList[0].id as their default.
            WriteLiteral(@"             <label for=""ddlENotificationType"">Notification Type</label>
                                                                                        <select class=""form-control input-sm"" id=""ddlENotificationType"" ng-model=""element.notificationEventId"" ng-disabled=""!element.enableNotifications"" ng-options=""value.id as value.name for (key, value) in NotificationEventList"">
");
            // The textarea binds the first entry of element.notificationMessage, which
            // addSchemaElement seeds with one entry for languageId 1. Like the type select, it is
            // disabled while notifications are off.
            WriteLiteral(@"                                                                                        </select>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-show=""ShowElementNotificationOptions"">
                                                                                        <label for=""txtEMessage"">Notification Message</label>
                                                                                        <textarea id=""txtEMessage"" class=""form-control input-sm"" rows=""3"" ng-model=""element.notificationMessage[0].MessageText""
                                                                                                  name=""inputElementNotificationMessage"" ng-disabled=""!element.enableNotifications""></textarea>
                                                                                    </div>
                                             ");
            // Cancel shows only for the unsaved element and calls CancelSchemaElements, which
            // removes index 0. That is right because addSchemaElement always inserts the new
            // element there. Save Element needs both the cycle and the schema saved, since the
            // element post carries schemaID. Inside a new schema or cycle, elements travel with
            // the schema or cycle save.
            WriteLiteral(@"                                   </div>
                                                                            </div>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-12"">
                                                                                    <div class=""pull-right"">
                                                                                        <button class=""btn btn-danger"" ng-if=""element.id == 0"" ng-click=""CancelSchemaElements(schema)""><span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Cancel</button>
                                                                                        <button class=""btn btn-success"" data-toggle=""modal"" ng-if=""(cycle.id>0)&&(schema.id>0)"" ng-click=""saveElement(element, schema, cycle)"" ng-disabled=""elementForm{{element.id}}.$invalid"">
                                             ");
            // Closes the element panel, the element accordion and the Elements fieldset.
            WriteLiteral(@"                                               Save Element
                                                                                        </button>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                            </div>
                                                        </div>
                                                    </fieldset>
                                                    <br />
");
            // Footer of the schema panel. Cancel removes cycle.schemas[0], the unsaved schema
            // addCycleSchema put there. Save Schema here is for a new schema inside an already
            // saved cycle. In an unsaved cycle, no schema-level Save is shown at all, and the
            // schema is sent through the cycle's Save.
            WriteLiteral(@"                                                    <div class=""pull-right"">
                                                        <button class=""btn btn-danger"" ng-if=""schema.id == 0"" ng-click=""CancelCycleSchema(cycle)""><span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Cancel</button>
                                                        <button class=""btn btn-success"" data-toggle=""modal"" ng-if=""cycle.id>0 && schema.id <=0"" ng-disabled=""schemaForm{{schema.id}}.$invalid"" ng-click=""saveSchema(schema,cycle)"">Save Schema</button>
                                                    </div>
                                                </div>
                                            </div>
                                        </div>
                                    </div>
                                </div>
                            </fieldset>
                            <div class=""row"">
                                <div class=""col-md-8""></div>
                ");
            // Cycle footer for the unsaved cycle only. Cancel removes Cycles[0], where addNewCycle
            // put it. Save sends the cycle together with cycle.schemas, and the elements inside
            // them, in one AddCycle call. That is the only way an unsaved cycle's schemas and
            // elements reach the server.
            WriteLiteral(@"                <div class=""col-md-4"">
                                    <div class=""pull-right"">
                                        <button class=""btn btn-danger"" ng-if=""cycle.id ==0"" ng-click=""CancelCycle()"">
                                            <span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Cancel
                                        </button>
                                        <button class=""btn btn-primary"" ng-disabled=""cycleForm{{cycle.id}}.$invalid""
                                                ng-if=""cycle.id <=0"" ng-click=""saveCycle(cycle)"">
                                            <span class=""glyphicon glyphicon-floppy-disk"" aria-hidden=""true""></span> Save
                                        </button>
                                    </div>

                                </div>
                            </div>
                        </div>
                    </div>
                </div>
            </div>
        </div>");
            // Suspensions modal. Its ng-form suspensionsForm covers only the add fields below the
            // table, and SuspensionPromice drives the busy overlay while AddDealerCode is pending.
            // Remove calls removeSuspension. That drops every row whose checkbox is ticked from
            // SelectedSchema.suspensions and collects their dealer codes in deleteCodeList.
            // Nothing reaches the server until the footer's Save.
            WriteLiteral("\r\n        <br />\r\n        <br />\r\n\r\n\r\n\r\n    </fieldset>\r\n\r\n    <!-- Suspension List Modal -->\r\n    <div class=\"modal fade\" id=\"suspensionsModal\" tabindex=\"-1\" role=\"dialog\" aria-labelledby=\"suspensionsModalLabel\" ng-form name=\"suspensionsForm\">\r\n        <div class=\"modal-dialog\" role=\"document\">\r\n            <div class=\"modal-content\" cg-busy=\"SuspensionPromice\">\r\n                <div class=\"modal-header\">\r\n                    <button type=\"button\" class=\"close\" data-dismiss=\"modal\" aria-label=\"Close\"><span aria-hidden=\"true\">&times;</span></button>\r\n                    <h4 class=\"modal-title\" id=\"suspensionsModalLabel\">Suspensions List</h4>\r\n                </div>\r\n                <div class=\"modal-body\">\r\n                    <table class=\"table table-condensed table-hover popup-grid\">\r\n                        <thead>\r\n                            <tr>\r\n                                <th></th>\r\n                                <th>Code</th>\r\n                                <th>From</th>\r\n                      ");
            // Rows come from SelectedSchema.suspensions. Each checkbox writes sus.isDelete, which
            // removeSuspension reads, and the jsonDate filter formats both dates.
            WriteLiteral(@"          <th>To</th>
                                <th>
                                    <button type=""button"" class=""btn btn-xs btn-danger pull-right"" ng-click=""removeSuspension(SelectedSchema.suspensions)"">
                                        <span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Remove
                                    </button>
                                </th>
                            </tr>
                        </thead>
                        <tbody>
                            <tr ng-repeat=""sus in SelectedSchema.suspensions"">
                                <td>
                                    <input type=""checkbox"" ng-model=""sus.isDelete"" />
                                </td>
                                <td>{{sus.DealerCode}}</td>
                                <td>{{sus.StartDate | jsonDate}}</td>
                                <td colspan=""2"">{{sus.EndDate | jsonDate}}</td>
                            </tr>
          ");
            // Dealer Code and Reason are both required, so suspensionsForm stays invalid and Add
            // stays disabled until both hold text.
            WriteLiteral(@"              </tbody>
                    </table>
                    <hr />
                    <div class=""row"">
                        <div class=""col-md-6"">
                            <div class=""form-group"">
                                <label for=""txtSuspensionDealerCode"">Dealer Code</label>
                                <div class=""row"">
                                    <div class=""col-md-11"">
                                        <input type=""text"" class=""form-control input-sm"" id=""txtSuspensionDealerCode"" placeholder=""Dealer Code"" name=""inputDealerCode"" ng-model=""SuspensionsObj.DealerCode"" required>
                                    </div>
                                    <div class=""col-md-1"" style=""padding:0px"">
                                        <span class=""error"" style=""color: red; font-size: 12px;vertical-align:-webkit-baseline-middle"" ng-show=""suspensionsForm.inputDealerCode.$error.required"">*</span>
                                    </div>
             ");
            // Reason binds SuspensionsObj.Reason and, with the dealer code, gates the Add button.
            WriteLiteral(@"                   </div>
                            </div>
                            <div class=""form-group"">
                                <label for=""txtSuspensionReason"">Reason</label>
                                <div class=""row"">
                                    <div class=""col-md-11"">
                                        <textarea id=""txtSuspensionReason"" placeholder=""Reason"" class=""form-control input-sm"" rows=""2"" ng-model=""SuspensionsObj.Reason"" name=""inputReason"" required></textarea>
                                    </div>
                                    <div class=""col-md-1"" style=""padding:0px"">
                                        <span class=""error"" style=""color: red; font-size: 12px;vertical-align:-webkit-baseline-middle"" ng-show=""suspensionsForm.inputReason.$error.required"">*</span>
                                    </div>
                                </div>
                            </div>
                        </div>
                        <div c");
            // These are type="date" inputs, and AngularJS requires a Date object as their model.
            // That is why SuspensionsObj is always seeded with Date values from getCurrentDate
            // rather than strings. Start is today at midnight and End is a day later.
            WriteLiteral(@"lass=""col-md-6"">
                            <div class=""row"">
                                <div class=""col-md-6"">
                                    <div class=""form-group"">
                                        <label for=""txtSuspensionStartDate"">Start Date</label>
                                        <input type=""date"" class=""form-control input-sm"" id=""txtSuspensionStartDate"" placeholder=""Start Date"" ng-model=""SuspensionsObj.StartDate"">
                                    </div>
                                </div>
                                <div class=""col-md-6"">
                                    <div class=""form-group"">
                                        <label for=""txtSuspensionEndDate"">End Date</label>
                                        <input type=""date"" class=""form-control input-sm"" id=""txtSuspensionEndDate"" placeholder=""End Date"" ng-model=""SuspensionsObj.EndDate"">
                                    </div>
                                </div>
             ");
            // Is Active binds SuspensionsObj.IsActive, seeded true. Cancel calls clearSusData. Add
            // calls addSuspensionDealer with the current SuspensionsObj, and the button is
            // disabled while the required fields are empty.
            WriteLiteral(@"               </div>
                            <br />
                            <div class=""row"">
                                <div class=""col-md-6"">
                                    <input type=""checkbox"" id=""IsActiveCheckbox"" ng-model=""SuspensionsObj.IsActive"" />
                                    Is Active
                                </div>
                                <div class=""col-md-3"">
                                    <button type=""button"" class=""btn btn-danger btn-xs pull-right"" ng-click=""clearSusData()"">Cancel</button>
                                </div>
                                <div class=""col-md-3"">
                                    <button type=""button"" class=""btn btn-success btn-xs pull-right"" ng-click=""addSuspensionDealer(SuspensionsObj)"" ng-disabled=""suspensionsForm.$invalid"">
                                        <span class=""glyphicon glyphicon-plus""
                                              aria-hidden=""true""></span> Add
               ");
            // The footer depends on whether the selected schema is saved. For a saved schema, Save
            // calls AddSuspensionList, which posts the rows still carrying Id 0 and then the
            // collected deleted codes. For an unsaved schema (id 0), Close only writes the list
            // back onto SelectedSchema. saveCycle later copies it into the first schema sent with
            // AddCycle.
            WriteLiteral(@"                     </button>
                                </div>
                            </div>
                        </div>
                    </div>
                </div>
                <div class=""modal-footer"" ng-if=""SelectedSchema.id != 0"">
                    <button type=""button"" class=""btn btn-default"" data-dismiss=""modal"" ng-click=""AddSuspensionList(SelectedSchema.suspensions)"">Save</button>
                </div>
                <div class=""modal-footer"" ng-if=""SelectedSchema.id == 0"">
                    <button type=""button"" class=""btn btn-default"" ng-click=""onSuspensionModalClose(SelectedSchema.suspensions)"" data-dismiss=""modal"">Close</button>
                </div>

            </div>
        </div>
    </div>

    <div class=""modal fade bd-example-modal-lg"" id=""schemaHistoryModal"" tabindex=""-1"" role=""dialog"" aria-labelledby=""schemaHistoryModalLabel"">
        <div class=""modal-dialog modal-lg"" role=""document"">
            <div class=""modal-content"">
            ");
            // Schema history modal: the summary rows and the change table all read from
            // SelectedSchema, which viewSchemaHistory sets just before the modal opens.
            WriteLiteral(@"    <div class=""modal-header"">
                    <button type=""button"" class=""close"" data-dismiss=""modal"" aria-label=""Close""><span aria-hidden=""true"">&times;</span></button>
                    <h4 class=""modal-title"" id=""suspensionsModalLabel"">Schema Change History</h4>
                </div>
                <div class=""modal-body"">
                    <strong><b>Summary</b></strong>
                    <table class=""table table-condensed"">
                        <tbody>
                            <tr>
                                <td><b>Creation Date</b></td>
                                <td>{{SelectedSchema.creationDate | jsonDate}}</td>
                            </tr>
");
            // Last update time, formatted through the same jsonDate filter as the creation date.
            WriteLiteral(@"                            <tr>
                                <td><b>Last Updated On</b></td>
                                <td>{{SelectedSchema.lastUpdateDate | jsonDate}}</td>
                            </tr>
");
            // The table renders only when changeLogs has entries. Its header repeats a "Change"
            // column once per change in changeLogs[index]. index is the scope value
            // getMaxChangeIndex sets to the entry with the most changes. With rows of 2, 4 and 3
            // changes, index is 1 and the header gets four Change columns to match the widest row.
            WriteLiteral(@"                        </tbody>
                    </table>
                    <strong>Change Details</strong>
                    <div style=""width:100%; overflow-y:scroll; max-height:400px"">
                        <table style=""width:100%;"" class=""table table-condensed table-hover popup-grid"" ng-if=""SelectedSchema.changeLogs.length > 0"">
                            <thead>
                                <tr>
                                    <th>Time</th>
                                    <th>Reason</th>
                                    <th ng-repeat=""change in SelectedSchema.changeLogs[index].Changes"">Change</th>
                                </tr>
                            </thead>
                            <tbody>
                                <tr ng-repeat=""entry in SelectedSchema.changeLogs"">
                                    <td><b><pre>{{entry.Time | jsonDate}}</pre></b></td>
                                    <td><b><pre>{{entry.Reason}}</pre></b></td>
        ");
            // Each row gets one cell per change, so rows with fewer changes than the widest one
            // simply end early under the header.
            WriteLiteral(@"                            <td ng-repeat=""change in entry.Changes""><b><pre>{{change}}</pre></b></td>
                                </tr>
                            </tbody>
                        </table>
                    </div>
                </div>
                <div class=""modal-footer"">
                    <button type=""button"" class=""btn btn-default"" data-dismiss=""modal"">Close</button>
                </div>

            </div>
        </div>
    </div>
    ");
            // Opens a tag-helper scope for a self-closing partial element; its content callback is
            // empty, so the partial has no child content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "7dcb942460603990b800e6acbf8e4171b784bbf1146a629489b11c5ee05752f369701", async() => {
            }
            );
            // Creates the PartialTagHelper and registers it with the execution context so the
            // runner below processes it.
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
            // The partial's view name is taken from the stored attribute value and is also
            // recorded on the context, so the rendered output carries the same attribute.
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            // Runs the partial tag helper, which renders the named partial view into the context's
            // output.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When the helper left the content untouched, SetOutputContentAsync fills it from the
            // element's own child content, which is empty here.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished partial output at this point, still inside the MainCtrl element,
            // so the partial can bind to the controller's scope values such as SelectedElement.
            Write(__tagHelperExecutionContext.Output);
            // Closes the tag-helper scope opened for the partial, restoring the outer context.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n\r\n    <!-- Schema Dealers  Modal -->\r\n");
            // Closes the div that carries ng-controller="MainCtrl"; everything rendered before
            // this point shares the controller's scope.
            WriteLiteral("</div>\r\n\r\n");
            // Registers the "scripts" section; its body runs only when the layout renders that
            // section. The script it writes calls app.controller and uses globalHelpers,
            // globalResources and moment, none of which it defines, so they must already exist
            // when the script runs.
            DefineSection("scripts", async() => {
                // Registers MainCtrl with string names for its injected services, which keeps
                // injection working if the parameter names are minified. apiConfigs is a
                // page-level variable replaced inside the controller. Every $http call passes it
                // as the config, so each request carries the same 'api-key' header.
                WriteLiteral("\r\n    <script type=\"text/javascript\">\r\n        // var arrTest = null;\r\n        var apiConfigs = {};\r\n        (function () {\r\n            app.controller(\"MainCtrl\", [\'$scope\', \'$http\', \'$filter\', \'$timeout\', function ($scope, $http, $filter, $timeout) {\r\n                console.log($http);\r\n                apiConfigs = {\r\n                    headers: {\r\n                        \'api-key\': \"");
                // The key value goes in through Write, so it is HTML-encoded text inside the
                // JavaScript string literal.
                Write(ViewBag.API_Key);
                // schemaIdToRemoveOrAdd starts at 0. renderSuspensions sets it to the selected
                // schema's id. AddSuspensionList then stamps it onto new suspensions and sends it
                // with the deleted dealer codes.
                WriteLiteral(@""", // Example: Bearer token
                    },
                };
                $scope.schemaIdToRemoveOrAdd = 0;
                
                //$scope.BrandList = ");
                // These assignments follow //, so the browser treats the written server value as a
                // comment and ignores it. BrandList and CommissionMerited are filled instead by
                // the POSTs further down.
                Write(Html.Raw(ViewBag.Brand));
                WriteLiteral(";\r\n\r\n                //$scope.RequesterClassesList = ");
                Write(Html.Raw(ViewBag.RequesterClassesList));
                WriteLiteral(";\r\n\r\n                //$scope.CrossSelling = ");
                Write(Html.Raw(ViewBag.RequesterClassesList));
                WriteLiteral(";\r\n\r\n                //$scope.CommissionMerited = ");
                Write(Html.Raw(ViewBag.CommissionTarget));
                WriteLiteral(";\r\n                //$scope.CommissionCycleMerited = ");
                Write(Html.Raw(ViewBag.CommissionCycleTarget));
                // NotificationIds is one of only two lookups taken from ViewBag instead of
                // fetched. Html.Raw writes it unencoded, so it must be a valid JavaScript literal
                // such as a JSON array, or the whole controller script fails to parse.
                WriteLiteral(";\r\n\r\n                $scope.NotificationIds = ");
                Write(Html.Raw(ViewBag.NotificationIds));
                WriteLiteral(";\r\n\r\n                //commented by devuser $scope.ProductTypeList = ");
                Write(Html.Raw(ViewBag.ProductTypes));
                // Option objects for a multiselect directive, identifying items by Id and
                // labelling and searching them by Name, with scrolling limited to 300px.
                WriteLiteral(";\r\n                //arrTest = $scope.ProductTypeList;\r\n                // $scope.selected_products = [];\r\n                //$scope.selected_products_settings = {\r\n                //    template: \'<b>{{option.Name}}</b>\',\r\n                //    idProp:\'Id\',\r\n                //    searchField: \'Name\',\r\n                //    enableSearch: false,\r\n                //    selectionLimit: 0,\r\n                //    scrollableHeight: \'150px\',\r\n                //    scrollable: true,\r\n                //    selectedToTop: true // Doesn\'t work\r\n                //    };\r\n\r\n                $scope.selected_channels_settings = {\r\n                    template: \'<b>{{option.Name}}</b>\',\r\n                    idProp: \'Id\',\r\n                    searchField: \'Name\',\r\n                    enableSearch: false,\r\n                    selectionLimit: 0,\r\n                    scrollableHeight: \'300px\',\r\n                    scrollable: true,\r\n                    selectedToTop: true, // Doesn\'t work,\r\n                    buttonClasses: \"form");
                // NotificationEventList is also written raw from ViewBag. addSchemaElement reads
                // its first entry's id, so the list must hold at least one item before New Element
                // is used.
                WriteLiteral("-control input-sm\"\r\n                };\r\n\r\n                $scope.selected_products_customTexts = { buttonDefaultText: \'Select Products\' };\r\n\r\n                $scope.NotificationEventList = ");
                Write(Html.Raw(ViewBag.NotificationEvents));
                // Like the other commented lookups, frequency and cycle type lists come from the
                // GetFrequencyEnum and GetCycleTypeEnum POSTs instead.
                WriteLiteral(";\r\n\r\n                //$scope.FrequencyesList = ");
                Write(Html.Raw(ViewBag.FrequencyEnum));
                WriteLiteral(";\r\n\r\n                //.CycleTypesList = ");
                Write(Html.Raw(ViewBag.CycleTypes));
                WriteLiteral(@";
                //$scope.ChannelTypesList = ");
                Write(Html.Raw(ViewBag.ChannelType));
                WriteLiteral(";\r\n\r\n                //$scope.CalculationSpecifications = ");
                Write(Html.Raw(ViewBag.CalculationSpecifications));
                // Initial scope state. SelectedSchema and SelectedElement stay null until a schema
                // or element is chosen through the suspension, history or rule-builder functions.
                // Cycles is empty until getCycles returns, so the page first renders with no
                // panels. ServerUrls pairs each action with ViewBag.API_URLs plus a path.
                WriteLiteral(";\r\n\r\n\r\n                $scope.selected_channels_customTexts = { buttonDefaultText: \'Channels\' };\r\n\r\n\r\n                $scope.SelectedSchema = null;\r\n\r\n                $scope.SelectedElement = null;\r\n\r\n                $scope.Cycles = [];\r\n\r\n\r\n                $scope.ShowElementNotificationOptions = false;\r\n\r\n                \r\n\r\n                var ServerUrls = {\r\n                    GetAllCycles: \"");
                // Each address is the base from ViewBag.API_URLs, HTML-encoded by Write, followed
                // by a fixed path, so a base of X gives X/GetAllCycles. Several keys differ from
                // their paths: GetHierarchyTypes posts to GetSalesTypesChannels, GetBrandList to
                // GetBrand and GetBasicHierarchyTypes to GetAvailableHierarchyTypes.
                // GetRulesFields posts to GetCommissionRuleBuilders.
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetAllCycles"",
                    GetCycleSchemas: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetCycleSchemas"",
                    UpdateSchema: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/UpdateSchema"",
                    AddSchema: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/AddSchema"",
                    AddElement: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/AddElement"",
                    UpdateElement: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/UpdateElement"",
                    GetDealerSuspensionList: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetDealerSuspensionList"",
                    AddDealerCode: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/AddDealerCode"",
                    AddSuspensionList: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/AddSuspensionList"",
                    DeleteSuspendedDealers: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/DeleteSuspendedDealers"",
                    AddCycle: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/AddCycle"",
                    UpdateCycle: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/UpdateCycle"",
                    GetLookups: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetLookups"",
                    GetHierarchyTypes: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetSalesTypesChannels"",
                    GetBrandList: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetBrand"",
                    GetFrequencyEnum: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetFrequencyEnum"",
                    GetCycleTypeEnum: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetCycleTypeEnum"",
                    GetCommissionTargetList: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetCommissionTargetList"",
                    GetCalculationSpecifications: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetCalculationSpecifications"",
                    GetBasicHierarchyTypes: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetAvailableHierarchyTypes"",
                    GetRulesFields: """);
                Write(ViewBag.API_URLs);
                WriteLiteral(@"/GetCommissionRuleBuilders"",
                    GenerateResult: """);
                Write(ViewBag.API_URLs);
                // ServerUrls is put on the scope so markup can reach it. getCurrentDate without a
                // truthy argument returns today at local midnight: setHours returns a millisecond
                // count, which new Date turns back into a Date. With an argument it returns the
                // current moment. The start-up POSTs then run in parallel with no ordering between
                // them. Brands go to BrandList, and rule builder fields go to RulesFields, or an
                // empty array when the response has no data.
                WriteLiteral(@"/GenerateResultRules"",
                };

                $scope.ServerUrls = ServerUrls;

                var getCurrentDate = function (isWithTime) {
                    if (typeof isWithTime == 'undefined' || !isWithTime) {
                        return new Date((new Date()).setHours(0, 0, 0, 0));
                    } else {
                        return new Date();
                    }
                };

                $http.post(ServerUrls.GetBrandList, null, apiConfigs)
                    .then(function (response) {
                        $scope.BrandList = response.data;
                    }
                    );

                $http.post(ServerUrls.GetRulesFields, null, apiConfigs)
                    .then(function (response) {
                        console.log(response);
                        if (response.data) {
                            $scope.RulesFields = response.data;
                        } else {
                            $scope.RulesFields = [");
                // Each lookup POST sends a null body with apiConfigs and stores response.data
                // straight onto the scope. The selects bound to those lists stay empty until their
                // own response arrives. Because no error handler is attached, a failed request
                // leaves its list undefined.
                WriteLiteral("];\r\n                            console.log(\"No data returned\");\r\n                        }\r\n                    }\r\n                    );\r\n\r\n                $http.post(ServerUrls.GetCalculationSpecifications, null, apiConfigs)\r\n                    .then(function (response) {\r\n                        $scope.CalculationSpecifications = response.data;\r\n                    }\r\n                    );\r\n\r\n                $http.post(ServerUrls.GetCommissionTargetList, null, apiConfigs)\r\n                    .then(function (response) {\r\n                        $scope.CommissionMerited = response.data;\r\n                    }\r\n                    );\r\n\r\n                $http.post(ServerUrls.GetCycleTypeEnum, null, apiConfigs)\r\n                    .then(function (response) {\r\n                        $scope.CycleTypesList = response.data;\r\n                    }\r\n                    );\r\n\r\n                $http.post(ServerUrls.GetFrequencyEnum, null, apiConfigs)\r\n                    .then(function (response) {\r\n              ");
                // CommissionCycleMerited, the list behind every cycle's Sales Type select, comes
                // from GetAvailableHierarchyTypes. The alert function changes only the DOM of
                // three fixed selects. For each one it removes the selected attribute from every
                // option, then marks the options whose text equals e, so ng-model values are not
                // changed.
                WriteLiteral(@"          $scope.FrequencyesList = response.data;
                    }
                    );

                $http.post(ServerUrls.GetBasicHierarchyTypes, null, apiConfigs)
                    .then(function (response) {
                        $scope.CommissionCycleMerited = response.data;
                    }
                );


                $scope.alert = function (e) {

                    $(""#ddlFrequency option"").each(function () {
                        $(this).removeAttr('selected');
                    });
                    $('#ddlFrequency option').filter(function () {
                        return this.textContent == e
                    }).prop('selected', true);

                    $(""#ddlCycleType option"").each(function () {
                        $(this).removeAttr('selected');
                    });

                    $('#ddlCycleType option').filter(function () {
                        return this.textContent == e
                    }).prop('selec");
                // The same clear-then-mark pass runs for #ddlSchemaCalcSpecs. Since it matches
                // visible text, e must equal an option label exactly; a partial label selects
                // nothing.
                WriteLiteral(@"ted', true);

                    $(""#ddlSchemaCalcSpecs option"").each(function () {
                        $(this).removeAttr('selected');
                    });
                    $('#ddlSchemaCalcSpecs option').filter(function () {
                        return this.textContent == e
                    }).prop('selected', true);
                    //$(""#ddlSchemaChannelType option"").each(function()
                    //{
                    //    $(this).removeAttr('selected');
                    //});

                    //$('#ddlSchemaChannelType option').filter(function() {
                    //    return this.textContent == e
                    //}).prop('selected', true);
                    //$('#ddlFrequency option[label='+ e +']').attr(""selected"", ""selected"").change();
                    //$('#ddlFrequency').val('number:2').change();
                };

                $scope.getDatetimePickerConfig = function (dropdownSelector) {
                    return {
      ");
                // Both picker configs return a fresh object per call, built from the selector the
                // markup passes in. The date config stops at days, while the time config opens on
                // hours and stops at minutes. getCycles stores its request promise in
                // promiseCycles, which the page-level cg-busy shows. On success it replaces Cycles
                // with the server list, which also drops any unsaved cycle at index 0.
                WriteLiteral(@"                  minView: 'day',
                        dropdownSelector: dropdownSelector,
                        modelType: globalResources.formats.NGDatePicker
                    };
                };

                $scope.getTimePickerConfig = function (dropdownSelector) {
                    return {
                        startView: 'hour',
                        minView: 'minute',
                        dropdownSelector: dropdownSelector,
                        modelType: globalResources.formats.NGTimePicker
                    };
                };

                $scope.getCycles = function () {
                    $scope.promiseCycles = $http.post(ServerUrls.GetAllCycles, {}, apiConfigs)
                        .then(function (response) {

                            $scope.Cycles = response.data;
                            $scope.Cycles.forEach(function (cycle) {
                                $http.post(ServerUrls.GetHierarchyTypes + '?salesType=' + encodeURICompo");
                // After the cycle list arrives, one GetSalesTypesChannels POST is made per cycle,
                // with the sales type URL-encoded into the query string. A value of "A B" is sent
                // as salesType=A%20B. These requests are not part of promiseCycles, so the overlay
                // clears before the channel member types are filled. getCycleSchemas likewise
                // posts the cycle id in the query string, with an empty JSON body.
                WriteLiteral(@"nent(cycle.channelMemberSalesType), null, apiConfigs)
                                    .then(function (response) {
                                        cycle.channelMemberTypeData = response.data
                                    });
                            });
                        });
                };

                $scope.getCycleSchemas = function (cycle) {


                    var data = $.param({
                        cycleId: cycle.id
                    });

                    var config = {
                        headers: {
                            'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                        }
                    };

                    $scope.promiseSchemas = $http.post(ServerUrls.GetCycleSchemas + ""?cycleId="" + cycle.id, {}, apiConfigs)
                        .then(function (response) {

                            response.data.forEach(element => {

                                if (element.activa");
                // Each non-null date on each returned schema is replaced by a month/day/year
                // string before it reaches the view. getMonth is zero-based, so one is added, and
                // padStart makes both parts two digits: month index 2 becomes "03". The getters
                // read local time, so the string shows the date in the browser's time zone.
                WriteLiteral(@"tionApplicableFrom != null) {

                                    var d = new Date(element.activationApplicableFrom);
                                    element.activationApplicableFrom = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                if (element.activationApplicableTo != null) {
                                    var d = new Date(element.activationApplicableTo);
                                    element.activationApplicableTo = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                //if(element.PhysicalFormApplicableFrom != null){
                                //    var d = new Date(element.PhysicalFormApplicableFrom);
                                //    element.PhysicalFormApplicableFrom = d.getDate().toString().padSta");
                // applicableFrom gets the same conversion as the activation dates, and a null
                // value is left null.
                WriteLiteral(@"rt(2, '0') + '/' + (d.getMonth() + 1).toString().padStart(2, '0')  + '/' + d.getFullYear();
                                //}

                                //if(element.PhysicalFormApplicableTo != null){
                                //    var d = new Date(element.PhysicalFormApplicableTo);
                                //    element.PhysicalFormApplicableTo = d.getDate().toString().padStart(2, '0') + '/' + (d.getMonth() + 1).toString().padStart(2, '0')  + '/' + d.getFullYear();
                                //}

                                if (element.applicableFrom != null) {
                                    var d = new Date(element.applicableFrom);
                                    element.applicableFrom = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                if (element.applicableTo != null) {
                                    var d = new ");
                // The converted list replaces cycle.schemas as a whole. Any unsaved schema or
                // element in that cycle disappears, which is why every successful save calls this
                // only after the server has accepted the change. schemaItemSelected only declares
                // an empty array.
                WriteLiteral(@"Date(element.applicableTo);
                                    element.applicableTo = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                            });

                            cycle.schemas = response.data;
                        });
                };

                $scope.schemaItemSelected = function (schema) {

                    var tempArray = [];
                    //if( schema.Products != null &&  schema.Products != undefined){
                    //    schema.Products.forEach(function (schema_Product) {
                    //       $scope.ProductTypeList.forEach(function (product_Type) {
                    //           if (product_Type.Id == schema_Product.Id)
                    //               tempArray.push(product_Type)
                    //       });
                    //   });

                    //    schema.Products = tempArray;
       ");
                // saveSchema branches on the schema id. A positive id is an update, and zero or
                // below is a create that needs at least one element.
                WriteLiteral(@"             //    $scope.selected_products = schema.Products;
                    //}


                    //tempArray = [];

                    //if( schema.RequesterClasses != null &&  schema.RequesterClasses != undefined){

                    //    schema.RequesterClasses.forEach(function (schema_Channal) {
                    //        $scope.RequesterClassesList.forEach(function (channel) {
                    //            if (channel.Id == schema_Channal.Id)
                    //                tempArray.push(channel)
                    //        });
                    //    });
                    //    schema.RequesterClasses = tempArray;
                    //   // $scope.selected_channels = schema.RequesterClasses;
                    //}
                };


                $scope.saveSchema = function (schemaObj, cycle) {
                    var isValid = true;
                    // schemaObj.Products = $scope.selected_products;
                    //schemaObj.Reque");
                // isValid starts true and nothing in the live code sets it false, so the branch
                // below always runs.
                WriteLiteral(@"sterClasses = $scope.selected_channels;
                    //console.log(schemaObj.Products);
                    //angular.forEach(schemaObj.commissionElements, function (elementObj) {
                    //    if ((elementObj.notificationMessage == true && elementObj.notificationMessage[0] == undefined) || (elementObj.notificationMessage == true && (elementObj.notificationMessage[0].messageText).trim() == """")) {
                    //        globalHelpers.showMessage(""Please enter the notification message for element."");
                    //        isValid = false;
                    //    }
                    //    else {
                    //        if (elementObj.notificationMessage == true) {
                    //            if ((elementObj.NotificationMessage[0].MessageText).trim() == """") {
                    //                elementObj.NotificationMessage[0].MessageText = "" "";
                    //            }
                    //        }
                    //    }
       ");
                // An existing schema is posted whole as JSON to UpdateSchema. The server's message
                // is shown whatever the outcome, and on isSuccess the cycle's schemas are fetched
                // again so the form shows server values, dates reformatted.
                WriteLiteral(@"             //});

                    if (isValid == true) {
                        if (schemaObj.id > 0) {
                            var data = {
                                schema: schemaObj
                            };

                            var config = {
                                headers: {
                                    'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                }
                            };

                            $scope.addEditSchemaPromise = $http.post(ServerUrls.UpdateSchema, schemaObj, apiConfigs)
                                .then(function (response) {
                                    globalHelpers.showMessage(response.data.message);

                                    if (response.data.isSuccess) {
                                        $scope.getCycleSchemas(cycle);
                                    }
                                });
                        }
          ");
                // A new schema is posted to AddSchema only when it already holds at least one
                // element. Otherwise the user gets a message and nothing is sent. Success
                // refreshes the cycle's schemas, which replaces the unsaved schema with its saved
                // copy.
                WriteLiteral(@"              else if (schemaObj.id <= 0) {
                            if (schemaObj.commissionElements.length > 0) {

                                //var data = $.param({
                                //    oSchema: schemaObj
                                //});

                                //var config = {
                                //    headers: {
                                //        'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                //    }
                                //};

                                $scope.addEditSchemaPromise = $http.post(ServerUrls.AddSchema, schemaObj, apiConfigs)
                                    .then(function (response) {
                                        globalHelpers.showMessage(response.data.message);
                                        if (response.data.isSuccess) {
                                            $scope.getCycleSchemas(cycle);
                                ");
                // saveElement picks AddElement for id 0 or below and UpdateElement otherwise.
                // Either way the element object is posted as JSON, and on success the whole schema
                // list of the cycle is reloaded.
                WriteLiteral(@"        }
                                    });
                            }
                            else {
                                globalHelpers.showMessage(""You Must Create At Least One Element"");
                            }
                        }
                    }
                };

                $scope.saveElement = function (elementObj, schema, cycle) {

                    //if (typeof elementObj.Rules == 'undefined' || elementObj.Rules == null || elementObj.Rules.length == 0) {
                    //if (false) {
                    //    globalHelpers.showMessage(""Please define the rule(s) for this element."");
                    //} else if ((elementObj.EnableNotifications == true && elementObj.NotificationMessage[0] == undefined) || (elementObj.EnableNotifications == true && (elementObj.NotificationMessage[0].MessageText).trim() == """")) {
                    //    globalHelpers.showMessage(""Please enter the notification message."");
                    //}
");
                // New elements reach AddElement carrying schemaID from addSchemaElement, which is
                // why Save Element is offered only once the schema itself has a real id.
                WriteLiteral(@"                    //else 
                    //{
                        //if (elementObj.EnableNotifications == true) {
                        //    if ((elementObj.NotificationMessage[0].MessageText).trim() == """") {
                        //        elementObj.NotificationMessage[0].MessageText = "" "";
                        //    }
                        //}

                        if (elementObj.id <= 0) {
                            var data = $.param({
                                element: elementObj
                            });

                            var config = {
                                headers: {
                                    'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                }
                            };

                        $scope.addEditElementPromise = $http.post(ServerUrls.AddElement, elementObj, apiConfigs)
                                .then(function (response) {
                     ");
                // The server message is shown in every case; only a successful response triggers
                // the refresh through getCycleSchemas.
                WriteLiteral(@"               globalHelpers.showMessage(response.data.message);
                                    if (response.data.isSuccess) {
                                        $scope.getCycleSchemas(cycle);
                                    }
                                });
                        }
                        else {
                            var data = $.param({
                                element: elementObj
                            });

                            var config = {
                                headers: {
                                    'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                }
                            };

                        $scope.addEditElementPromise = $http.post(ServerUrls.UpdateElement, elementObj, apiConfigs)
                                .then(function (response) {
                                    globalHelpers.showMessage(response.data.message);
                   ");
                // Update path ends the same way. SuspensionsObj is the model behind the suspension
                // add fields. Id 0 is what AddSuspensionList later uses to tell unsent rows from
                // loaded ones, and the dates default to today and tomorrow. renderSuspensions sets
                // up SelectedSchema for the suspensions modal.
                WriteLiteral(@"                 if (response.data.isSuccess) {
                                        $scope.getCycleSchemas(cycle);
                                    }
                                });
                        }
                    //}
                };

                $scope.SuspensionsObj = {
                    Id: 0,
                    Name: """",
                    DealerCode: '',
                    Reason: '',
                    IsActive: true,
                    StartDate: getCurrentDate(),
                    EndDate: moment(getCurrentDate()).add(1, 'd').toDate(),
                    SchemaId: 0
                };

                $scope.renderSuspensions = function (schema) {

                    if (schema.id <= 0) {
                        if ($scope.SelectedSchema == null) {
                            $scope.SelectedSchema = schema;
                            $scope.SelectedSchema.suspensions = [];
                        }
                        else {
  ");
                // An unsaved schema keeps its local list. Only the first time, while
                // SelectedSchema is still null, the list is started as empty. A saved schema's
                // list is requested from GetDealerSuspensionList and assigned when the response
                // arrives. The null-to-empty guard runs before that, so the modal shows an empty
                // table until then. SelectedSchema and schemaIdToRemoveOrAdd are set at once
                // either way.
                WriteLiteral(@"                          $scope.SelectedSchema.suspensions = schema.suspensions;
                        }
                    }
                    else {
                        var data = $.param({
                            schemaId: schema.id
                        });

                        var config = {
                            headers: {
                                'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                            }
                        };

                        $http.post(ServerUrls.GetDealerSuspensionList + '?schemaId=' + schema.id, null, apiConfigs)
                            .then(function (response) {
                                schema.suspensions = response.data;
                            });
                    }
                    if (schema.suspensions == null) {
                        schema.suspensions = [];
                    }

                    $scope.SelectedSchema = schema;
                    $scope.schemaIdToRemo");
                // addSuspensionDealer first rejects a range whose start is not before its end. The
                // default today-to-tomorrow range passes, while equal dates are refused. It then
                // compares the dealer code with every row already listed. Each match shows a
                // message and clears isValid, so a duplicate code never reaches the server.
                WriteLiteral(@"veOrAdd = schema.id;
                };

                $scope.addSuspensionDealer = function (oSuspension) {

                    var isValid = true;

                    if (oSuspension.StartDate >= oSuspension.EndDate) {
                        globalHelpers.showMessage(""Make sure that the start date more than end date."");
                    }
                    else {
                        angular.forEach($scope.SelectedSchema.suspensions, function (suspension) {
                            if (oSuspension.DealerCode == suspension.DealerCode) {
                                globalHelpers.showMessage(""This dealer is already exists!"");
                                isValid = false;
                            }

                        });

                        if (isValid == true) {
                            oSuspension.SchemaId = $scope.SelectedSchema.id;

                            var data = $.param({
                                code: oSuspension.DealerCode
   ");
                // Only the dealer code is posted to AddDealerCode. The promise goes to
                // SuspensionPromice, so the modal shows busy while it is pending. On success the
                // suspension object itself is put at the top of the list.
                WriteLiteral(@"                         });

                            var config = {
                                headers: {
                                    'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                }
                            };

                            $scope.SuspensionPromice = $http.post(ServerUrls.AddDealerCode + '?code=' + encodeURIComponent(oSuspension.DealerCode), null, apiConfigs)
                                .then(function (response) {
                                    if (response.data.isSuccess) {
                                        $scope.SelectedSchema.suspensions.splice(0, 0, oSuspension);
                                        $scope.SuspensionsObj =
                                        {
                                            Id: 0,
                                            Name: '',
                                            DealerCode: '',
                                            Reason: '',
                                            IsActive: tr");
                // After the insert, SuspensionsObj is replaced with a new default object instead
                // of cleared in place. The row already in the list keeps its values and the form
                // starts fresh. On failure the server message is shown and the typed values
                // remain. onSuspensionModalClose writes the given list back onto SelectedSchema.
                WriteLiteral(@"ue,
                                            StartDate: getCurrentDate(),
                                            EndDate: moment(getCurrentDate()).add(1, 'd').toDate(),
                                            SchemaId: 0
                                        };
                                    }
                                    else {
                                        globalHelpers.showMessage(response.data.message);
                                    }
                                });
                        }
                    }
                };

                $scope.onSuspensionModalClose = function (susList) {
                    $scope.SelectedSchema.suspensions = susList;
                };

                $scope.AddSuspensionList = function (SuspensionsList) {
                    var newDataList = [];
                    $scope.isLegableDealer = false;
                    angular.forEach(SuspensionsList, function (v) {
                        i");
                // Rows with Id 0 are the ones added in this session. They get the schema id from
                // schemaIdToRemoveOrAdd, and only they are posted to AddSuspensionList.
                // isLegableDealer records whether any were found, so no request is made when every
                // row came from the server.
                WriteLiteral(@"f (v.Id == 0) {
                            $scope.isLegableDealer = true;
                            v.SchemaId = $scope.schemaIdToRemoveOrAdd;
                            newDataList.push(v);
                        }
                    });

                    if ($scope.isLegableDealer) {
                        var data = $.param({
                            suspensionList: newDataList
                        });

                        var config = {
                            headers: {
                                'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                            }
                        };
                        $http.post(ServerUrls.AddSuspensionList, newDataList, apiConfigs).then(
                            function (response) {
                                globalHelpers.showMessage(response.data.message);
                            });
                    }

                    if ($scope.deleteCodeList != undefined) {
  ");
                // Deleted codes go to DeleteSuspendedDealers with the same schema id, and
                // deleteCodeList is reset to an empty array right after the request is started.
                // The add and delete requests run independently, so their messages may appear in
                // either order.
                WriteLiteral(@"                      var data = $.param({
                            deletedCodesList: $scope.deleteCodeList,
                            schemaId: $scope.schemaIdToRemoveOrAdd
                        });

                        var config = {
                            headers: {
                                'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                            }
                        };

                        $http.post(ServerUrls.DeleteSuspendedDealers + '?schemaId=' + $scope.schemaIdToRemoveOrAdd, $scope.deleteCodeList, apiConfigs)
                            .then(function (response) {
                                globalHelpers.showMessage(response.data.message);
                            });
                        $scope.deleteCodeList = [];
                    }
                };

                $scope.addNewCycle = function () {

                    if ($scope.Cycles.length == 0 || $scope.Cycles[0].id != 0) {
                        var newCycle =
                        {
       ");
                // A blank cycle is inserted at index 0 only when the list is empty or the first
                // cycle already has a real id, so at most one unsaved cycle exists at a time. Its
                // defaults fill both selects with id 1, Active on and an empty schema list.
                // addCycleSchema uses the same guard on cycle.schemas.
                WriteLiteral(@"                     id: 0,
                            name: '',
                            foreignName: '',
                            frequencyID: 1,
                            cycleTypeID: 1,
                            lateness: 0,
                            executionTimeString: '12:00 AM',
                            isEnabled: true,
                            schemas: [],
                        }
                        $scope.Cycles.splice(0, 0, newCycle);
                    }
                };

                $scope.addCycleSchema = function (cycle) {

                    if (cycle.schemas.length == 0 || cycle.schemas[0].id != 0) {
                        var SchemasObj = {
                            id: 0,
                            commissionCycleID: cycle.id,
                            name: '',
                            foreignName: '',
                            notificationId: '',
                            notificationMessageId: 0,
                      ");
                // A new schema is linked to its cycle through commissionCycleID, which is 0 inside
                // an unsaved cycle. It starts with one empty notification message for each of
                // languageIds 1 and 2, empty element and suspension lists, calculation
                // specification 1 and no applicability dates.
                WriteLiteral(@"      notificationMessages: [
                                {
                                    languageId: 1,
                                    messageText: ''
                                },
                                {
                                    languageId: 2,
                                    messageText: ''
                                }
                            ],
                            brandId: 1,
                            commissionMerited: ""Dealer"",
                            requesterClasses: [],
                            products: [],
                            commissionElements: [],
                            suspensions: [],
                            active: true,
                            calculationSpecificationID: 1,
                            applicableFrom: null,
                            applicableTo: null,

                        };
                        cycle.schemas.splice(0, 0, SchemasObj);
                    ");
                // The new-element guard passes when the list is empty or the first element has
                // non-blank rulesQueries and name after trimming. A first element named only with
                // spaces blocks another insert.
                WriteLiteral(@"}
                };

                $scope.addSchemaElement = function (schema) {

                    if (schema.commissionElements.length == 0 || ((schema.commissionElements[0].rulesQueries).trim() != '') && (schema.commissionElements[0].name).trim() != '') {
                        var ElementObj = {
                            id: 0,
                            aame: '',
                            foreignName: '',
                            ordinal: 0,
                            weight: 0,
                            maxWeight: '',
                            notificationMessageId: 0,
                            notificationEventId: $scope.NotificationEventList[0].id,
                            isEssential: false,
                            isHidden: false,
                            schemaID: schema.id,
                            enableNotifications: false,
                            notificationMessage: [
                                {
                                  ");
                // Defaults finish with empty rule fields and an empty update reason. The blank
                // element then goes to index 0, where Cancel and the id 0 expansion look for it.
                // removeSuspension ignores its argument and works on SelectedSchema.suspensions.
                // It rebuilds deleteCodeList from the rows ticked at this call and keeps every
                // unticked row in a new array.
                WriteLiteral(@"  languageId: 1,
                                    messageText: ''
                                }
                            ],
                            rules: """",
                            ruleBuilderData: """",
                            updateReason: """",
                            RulesQueries: """"

                        }
                        schema.commissionElements.splice(0, 0, ElementObj);

                    }
                };

                $scope.clearSusData = function () {
                    $scope.SuspensionsObj = null;
                };

                $scope.removeSuspension = function (SuspensionsObj) {
                    var newDataList = [];
                    $scope.deleteCodeList = [];

                    angular.forEach($scope.SelectedSchema.suspensions, function (v) {
                        if (!v.isDelete) {
                            newDataList.push(v);
                        }
                        if (v.isDelete) {
        ");
                // Ticked rows contribute their dealer code to deleteCodeList and are left out of
                // the list the modal shows. saveCycle posts a new cycle through AddCycle and an
                // existing one through UpdateCycle. A new cycle must carry at least one schema.
                WriteLiteral(@"                    $scope.deleteCodeList.push(v.DealerCode);
                        }
                    });

                    $scope.SelectedSchema.suspensions = newDataList;
                };

                $scope.saveCycle = function (cycle) {

                    //cycle.executionTime = cycle.executionTimeString;
                    var haveNotiMessage = true;

                    if (cycle.id <= 0) {


                        if (cycle.schemas.length == 0) {
                            globalHelpers.showMessage(""Must create at least one schema."");
                        }
                        else if (cycle.schemas[0].CommissionElements == 0) {
                            globalHelpers.showMessage(""Must create at least one element."");
                        }
                        else {
                            if (cycle.schemas[0].suspensions.length != 0 && $scope.SelectedSchema.suspensions != undefined) {
                                cycle.schemas[0].suspen");
                // If the first schema already holds suspensions, they are replaced with the list
                // on SelectedSchema, the one edited in the suspensions modal. Unsaved suspensions
                // therefore travel inside the schema sent with the cycle.
                WriteLiteral(@"sions = $scope.SelectedSchema.suspensions;
                            }

                            //angular.forEach(cycle.schemas[0].CommissionElements, function (elementObj) {

                                //if ((elementObj.NotificationMessage[0] == undefined && elementObj.EnableNotifications == true) || ((elementObj.NotificationMessage[0].MessageText).trim() == """" && elementObj.EnableNotifications == true)) {
                                //    globalHelpers.showMessage(""Please enter the notification message for element."");
                                //    haveNotiMessage = false;
                                //}
                                //else {

                                //    if (elementObj.EnableNotifications == true && (elementObj.NotificationMessage[0].MessageText).trim() == """") {
                                //        elementObj.NotificationMessage[0].MessageText = "" "";
                                //    }
                                //}
        ");
                // The new cycle and its schemas are sent together as cycleModel and schemaModels.
                // That single AddCycle request creates the whole unsaved tree: cycle, schemas,
                // their elements and suspensions.
                WriteLiteral(@"                    //});


                            if (haveNotiMessage == true) {

                                //var data = $.param({
                                //    oCycle: cycle, cycleSchemas: cycle.schemas
                                //});
                                
                                var data = {
                                    cycleModel: cycle,
                                    schemaModels: cycle.schemas
                                };

                                var config = {
                                    headers: {
                                        'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                    }
                                };

                                $scope.addEditCyclePromise = $http.post(ServerUrls.AddCycle, data, apiConfigs)
                                    .then(function (response) {
                                        debugger;
      ");
                // On success the full cycle list is reloaded, which replaces the id 0 placeholder
                // with the saved cycle. An existing cycle is posted whole to UpdateCycle, and a
                // successful update reloads the list the same way.
                WriteLiteral(@"                                  globalHelpers.showMessage(response.data.message);

                                        if (response.data.isSuccess) {

                                            $scope.getCycles();
                                        }
                                    });
                            }
                        }

                    }
                    else {
                        var config = {
                            headers: {
                                'Content-Type': 'application/json;'
                            }
                        };
                        console.log(cycle);
                        $scope.addEditCyclePromise = $http.post(ServerUrls.UpdateCycle, cycle, apiConfigs)
                            .then(function (response) {
                                globalHelpers.showMessage(response.data.message);
                                if (response.data.isSuccess) {
                                    $s");
                // getMaxChangeIndex keeps the last entry whose change count is at least the
                // current best. For counts 2, 4, 4 it moves to index 1, then 2, so ties go to the
                // later entry; an empty log leaves index 0. viewSchemaHistory sets SelectedSchema
                // before calling it, because the function reads that schema's changeLogs.
                WriteLiteral(@"cope.getCycles();
                                }
                            });
                    }

                };

                $scope.index = 0;
                $scope.getMaxChangeIndex = function () {
                    var i, index = 0;
                    for (i = 0; i < $scope.SelectedSchema.changeLogs.length; i++) {
                        if ($scope.SelectedSchema.changeLogs[index].Changes.length <= $scope.SelectedSchema.changeLogs[i].Changes.length) {
                            index = i;
                        }
                    }
                    $scope.index = index;
                };

                $scope.viewSchemaHistory = function (schema) {
                    $scope.SelectedSchema = schema;
                    $scope.getMaxChangeIndex();
                };

                $scope.updateChannelMemberTypeData = function (cycle) {
                    // Get the selected value from the first select element
                    var selectedValue =");
                // The current sales type is URL-encoded into the query string and the reply
                // replaces cycle.channelMemberTypeData. The chosen channelMemberType stays as it
                // was, even if the new list lacks that id. Replies to quick successive changes can
                // arrive in any order, and the last one to arrive wins.
                WriteLiteral(@" cycle.channelMemberSalesType;

                    //var data = JSON.stringify({
                    //    A: selectedValue
                    //});

                    var config = {
                        headers: {
                            'Content-Type': 'application/json'
                        }
                    };
                    console.log(selectedValue);
                    $http.post(ServerUrls.GetHierarchyTypes + '?salesType=' + encodeURIComponent(selectedValue), null, apiConfigs)
                        .then(function (response) {
                            cycle.channelMemberTypeData = response.data
                        });
                };

                //===============(Rule Builder Stuff)==================

                $scope.RuleBuilderLookups = null;

                $scope.initializeRuleBuilder = function (cycle, schema) {

                    var data = $.param({
                        schema: schema
                    });

       ");
                WriteLiteral(@"             var config = {
                        headers: {
                            'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                        }
                    };

                    //$http.post(ServerUrls.GetLookups, data, apiConfigs)
                    //    .then(function (response) {
                    //        $scope.RuleBuilderLookups = response.data;

                    //        if ($scope.RuleBuilderLookups.IncludeTotalEarningsFeature) {
                    //            $scope.RuleBuilderLookups.SchemasDictionary = {};
                    //            for (var i in cycle.schemas) {
                    //                $scope.RuleBuilderLookups.SchemasDictionary[cycle.schemas[i].id] = cycle.schemas[i].Name;
                    //            }
                    //        } else {
                    //            $scope.RuleBuilderLookups.SchemasDictionary = null;
                    //        }
                            
     ");
                WriteLiteral(@"               //        if ($scope.RuleBuilderLookups.EventsDictionary != null) {
                    //            $scope.RuleBuilderLookups.EventsList = convertObjectToList($scope.RuleBuilderLookups.EventsDictionary);
                    //            $scope.RuleBuilderLookups.AutocompleteEventList = [];
                    //            for (var i in $scope.RuleBuilderLookups.EventsList) {
                    //                $scope.RuleBuilderLookups.AutocompleteEventList.push($scope.RuleBuilderLookups.EventsList[i].value);
                    //            }
                    //        } else {
                    //            $scope.RuleBuilderLookups.EventsList = null;
                    //            $scope.RuleBuilderLookups.AutocompleteEventList = null;
                    //        }

                    //        if ($scope.RuleBuilderLookups.BillList != null) {
                    //            //$scope.RuleBuilderLookups.EventsList = convertObjectToList($scope.RuleBuilderLookup");
                WriteLiteral(@"s.BillList);
                    //            $scope.RuleBuilderLookups.AutocompleteBillList = [];
                    //            for (var i in $scope.RuleBuilderLookups.BillList) {
                    //                $scope.RuleBuilderLookups.AutocompleteBillList.push($scope.RuleBuilderLookups.BillList[i]);
                    //            }
                    //        } else {
                    //            $scope.RuleBuilderLookups.BillList = null;
                    //            $scope.RuleBuilderLookups.AutocompleteBillList = null;
                    //        }

                    //        if ($scope.RuleBuilderLookups.RechargeList != null) {
                    //            //$scope.RuleBuilderLookups.EventsList = convertObjectToList($scope.RuleBuilderLookups.RechargeList);
                    //            $scope.RuleBuilderLookups.AutocompleteRechargeList = [];
                    //            for (var i in $scope.RuleBuilderLookups.RechargeList) {
                   ");
                // defineElementRules does nothing unless both schema and element are given. It
                // sets SelectedSchema and SelectedElement, the two values the rule builder modal
                // reads, then calls initializeRuleBuilder.
                WriteLiteral(@" //                $scope.RuleBuilderLookups.AutocompleteRechargeList.push($scope.RuleBuilderLookups.RechargeList[i]);
                    //            }
                    //        } else {
                    //            $scope.RuleBuilderLookups.RechargeList = null;
                    //            $scope.RuleBuilderLookups.AutocompleteRechargeList = null;
                    //        }
                    //    });
                };

                $scope.defineElementRules = function (cycle, schema, element) {
                    console.log(""defineElementRules ...."");
                    if (schema != null && element != null) {
                        $scope.SelectedSchema = schema;
                        $scope.SelectedElement = element;
                        $scope.initializeRuleBuilder(cycle, schema);
                        $scope.SelectedElementFields = $scope.RulesFields.find(x => x.id == schema.calculationSpecificationID);
                        $scope.SelectedElement");
                // The RulesFields entry whose id matches the schema's calculationSpecificationID
                // supplies the fields. Its commissionRulesDtos with isCondition equal to 1 become
                // Conditions and all others become Actions. Stored ruleBuilderData, when
                // non-empty, is parsed from JSON into ruleBuilderDataObj. Otherwise
                // ruleBuilderDataObj starts as one active, haltable rule named 'Rule' with no
                // conditions and no actions.
                WriteLiteral("Fields.Conditions = $scope.RulesFields.find(x => x.id == schema.calculationSpecificationID).commissionRulesDtos.filter(x => x.isCondition == 1);;\r\n                        $scope.SelectedElementFields.Actions = $scope.RulesFields.find(x => x.id == schema.calculationSpecificationID).commissionRulesDtos.filter(x => x.isCondition != 1);;\r\n                        if (element.ruleBuilderData != null && element.ruleBuilderData.length > 0) {\r\n                            $scope.SelectedElement.ruleBuilderDataObj = JSON.parse(element.ruleBuilderData);\r\n                        }\r\n                        else {\r\n                            $scope.SelectedElement.ruleBuilderDataObj = [{\r\n                                Name: \'Rule\',\r\n                                IsActive: true,\r\n                                IsHaltable: true,\r\n                                Conditions: [],\r\n                                ThenActions: []\r\n                                //ThenActions: [{\r\n                                //    Assign");
                // The three cancel functions each remove index 0 of their list. That holds only
                // because the add functions always insert the unsaved item there and the Cancel
                // buttons appear only for id 0. convertObjectToList turns own enumerable keys into
                // key/value pairs, so {a:1, b:2} becomes [{key:'a', value:1}, {key:'b', value:2}].
                WriteLiteral(@"edProperty: 'IsEligible',
                                //    PropertyValue: null,
                                //    ExplicitValue: 'true'
                                //}],
                            }];
                        }
                    }
                };

                $scope.CancelCycle = function () {
                    $scope.Cycles.splice(0, 1);
                };

                $scope.CancelCycleSchema = function (cycle) {
                    cycle.schemas.splice(0, 1);
                };

                $scope.CancelSchemaElements = function (schemas) {
                    schemas.commissionElements.splice(0, 1);
                };

                var convertObjectToList = function (obj) {
                    var list = [];
                    for (var key in obj) {
                        if (obj.hasOwnProperty(key)) {
                            list.push({ key: key, value: obj[key] });
                        }
                    }

    ");
                // getCycles is called last, after every scope function has been defined, so the
                // first render of the cycle list finds addNewCycle, getCycleSchemas and the rest
                // already in place.
                WriteLiteral(@"                return list;
                };
                //===============(End Rule Builder Stuff)==================

                //===============(Initialization)==================

                $scope.getCycles();

                //=================================================
            }]);
        })();
    </script>

");
                WriteLiteral("    ");
            }
            );
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591

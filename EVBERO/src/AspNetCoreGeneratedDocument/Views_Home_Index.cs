/*
 * Renders the commission administration page as one HTML document plus an AngularJS controller
 * script, writing markup in fixed chunks and inserting server values (ViewBag lists, action URLs
 * and the currency code) at set points. The markup binds to MainCtrl's scope: nested ng-repeat
 * accordions show cycles, each cycle's schemas and each schema's elements, with modals for dealer
 * suspensions and schema history, and a _RuleBuilder partial rendered through a tag helper. User
 * clicks call scope functions that post form-encoded data to the controller's actions and then
 * reload cycles or schemas from the server. Unsaved cycles, schemas and elements carry ID 0 and
 * are always inserted at index 0, which the cancel functions and the per-ID form names rely on.
 * The script block goes into the 'scripts' section and ends by loading all cycles.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;
using Newtonsoft.Json.Linq;
    /// <summary>
    /// Identifies this class as the view item for /Views/Home/Index.cshtml, with SHA256 checksums
    /// for that view and for _ViewImports.cshtml. CreateNewOnMetadataUpdate tells hot reload to
    /// build a new type rather than patch this one in place.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"467605c4ec0b0713c923b290296433cdbb0428bc2f345121a0d30298a3398f97", @"/Views/Home/Index.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"4e8db301861a75a6f8bd12ae6594514e8cbe412410c76a9a39f5f820ccccb3b2", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Home/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Home_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// A single shared, immutable name="_RuleBuilder" attribute. The partial tag helper reads
        /// its Value as the partial's name and also adds it to the tag's attribute list, so one
        /// static instance serves every render of the page.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_RuleBuilder", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The context of the tag helper that is currently running. The scope manager's Begin sets
        /// it and End restores the enclosing one, so it is meaningful only between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs the tag helpers registered on a context, in order. One runner per page instance is
        /// enough because ExecuteAsync processes its single tag helper sequentially.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the lazily built scope manager; it stays null until the first tag
        /// helper starts.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Builds the scope manager on first use and wires it to the page's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope, so a tag helper's child content
        /// is buffered instead of going straight to the response.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Creation happens only once per page instance. Later reads reuse the same
                // manager, which keeps its stack of nested execution contexts across Begin and End
                // calls.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Holds the PartialTagHelper for the single &lt;partial&gt; tag. A fresh instance is
        /// assigned each time ExecuteAsync reaches that tag.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        /// <summary>
        /// RazorInject properties are filled by the view activator before ExecuteAsync runs. The
        /// default! initialisers only silence nullable warnings, so reading these properties before
        /// activation would give null.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        /// <summary>
        /// Url builds every entry of ServerUrls in the script. Action(name) resolves against the
        /// current route's controller unless a controller name is also passed.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Html.Raw, used on this helper, places ViewBag values into the script without any
        /// encoding.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole response in document order: the page markup, the two modals, the
        /// rendered _RuleBuilder partial, and then the registration of the scripts section. Every
        /// ng-* attribute and {{ }} expression passes through as text for AngularJS to evaluate in
        /// the browser. Only Currency, the ViewBag values and the action URLs are resolved on the
        /// server.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
  
    // The title goes into ViewBag for whatever layout reads it; the page's own markup never shows
    // it.
    ViewBag.Title = "Home Page";
    // This currency code is printed in the Value and Max Weight labels of every element. Changing
    // it relabels both fields but converts no amounts.
    string Currency = "OMR";

            // Root of the page, bound to MainCtrl. cg-busy shows an overlay while promiseCycles is
            // pending. Clicking a cycle heading calls getCycleSchemas, so that cycle's schemas are
            // fetched from the server again on every click and replace whatever cycle.Schemas
            // held, including an unsaved schema.
            WriteLiteral(@"<div class=""page-container"" ng-controller=""MainCtrl"" cg-busy=""promiseCycles"">
    <fieldset>
        <legend>
            <span class=""glyphicon glyphicon-refresh""></span>
            Commission Cycles
            <button class=""btn btn-success btn-xs pull-right"" ng-click='addNewCycle()'><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Cycle</button>
        </legend>
        <div class=""panel-group"" id=""accordionCycles"" role=""tablist"" aria-multiselectable=""true"">
            <div class=""panel panel-primary"" ng-repeat=""cycle in Cycles"">
                <div class=""panel-heading"" role=""tab"" id=""heading-cycle-{{cycle.ID}}"" ng-click=""getCycleSchemas(cycle)"" data-toggle=""collapse"" data-parent=""#accordionCycles"" data-target=""#collapse-cycle-{{cycle.ID}}"" aria-
                     expanded=""true"" aria-controls=""collapse-cycle-{{cycle.ID}}"">
                    <h4 ng-if=""!cycle.Name"" class=""panel-title"">
                        New Cycle
                        <span class=""glyphi");
            // An unsaved cycle (ID 0) opens expanded through the 'in' class. Each cycle gets its
            // own form named cycleForm plus its ID. addNewCycle allows only one unsaved cycle at a
            // time, so the single cycleForm0 name never appears twice.
            WriteLiteral(@"con glyphicon-option-horizontal pull-right""></span>
                    </h4>
                    <h4 ng-if=""cycle.Name"" class=""panel-title"">
                        {{cycle.Name}}
                        <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                    </h4>
                </div>
                <div id=""collapse-cycle-{{cycle.ID}}"" ng-class=""{'panel-collapse collapse in':{{cycle.ID}}==0}"" class=""panel-collapse collapse"" role=""tabpanel"" aria-labelledby=""heading-cycle-{{cycle.ID}}"">
                    <div class=""form-group"" ng-form isolate-form name=""cycleForm{{cycle.ID}}"">
                        <div class=""panel-body"" cg-busy=""addEditCyclePromise"">
                            <fieldset>
                                <legend>
                                    <span class=""glyphicon glyphicon glyphicon-info-sign""></span> Basic Info
                                    <span style=""float:right"">
                                        <input type=""");
            // The Active checkbox binds straight to cycle.IsEnabled, which defaults to true for
            // new cycles. The name input below is required: leaving it blank makes cycleForm{ID}
            // invalid, which disables both Save buttons of that cycle.
            WriteLiteral(@"checkbox"" name=""chkIsCycleEnabled"" ng-model=""cycle.IsEnabled"" /> Active
                                    </span>
                                </legend>

                                <div class=""row"">
                                    <div class=""col-md-6"">
                                        <div class=""form-group"">
                                            <label for=""txtName"">Cycle Name</label>
                                            <div class=""row"">
                                                <div class=""col-md-11"">
                                                    <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtName-' + cycle.ID }}"" placeholder=""Cycle Name"" ng-model=""cycle.Name"" name=""inputName"" required>
                                                </div>
                                                <div class=""col-md-1"" style=""padding:0px"">
                                                    <span class=""error"" style=""color:red; vertical");
            // The red asterisk shows only while the name's required check fails. The foreign name
            // that follows uses the same rule and also blocks saving while it is empty.
            WriteLiteral(@"-align: -webkit-baseline-middle"" ng-show=""cycleForm{{cycle.ID}}.inputName.$error.required"">*</span>
                                                </div>
                                            </div>
                                        </div>
                                    </div>
                                    <div class=""col-md-6"">
                                        <div class=""form-group"">
                                            <label for=""txtForeignName"">Name (Other Language)</label>
                                            <div class=""row"">
                                                <div class=""col-md-11"">
                                                    <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtForeignName-' + cycle.ID }}"" placeholder=""Foreign Name"" ng-model=""cycle.ForeignName"" name=""inputForeignName"" required>
                                                </div>
                                                <div class=""co");
            // The foreign name's asterisk works the same way. The Sales Type options below come
            // from CommissionCycleMerited as ID/DisplayName pairs.
            WriteLiteral(@"l-md-1"" style=""padding:0px"">
                                                    <span class=""error"" style=""color: red; vertical-align: -webkit-baseline-middle"" ng-show=""cycleForm{{cycle.ID}}.inputForeignName.$error.required"">*</span>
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
                                                    <select class=""form-control input-sm"" id=""ddlCycleSalesType"" ng-model=""cycle.ChannelMe");
            // ng-change calls updateChannelMemberTypeData, which fetches the channel member types
            // for the chosen sales type into this cycle only. The Channel Member Type options are
            // kept per cycle in ChannelMemberTypeData and stay empty until that request returns.
            // An AngularJS select leaves the model unchanged when its value is missing from the
            // new options, so the previous ChannelMemberType stays on the cycle.
            WriteLiteral(@"mberSalesType"" style=""display:inline;"" ng-options=""value.ID as value.DisplayName for (key, value) in CommissionCycleMerited"" ng-change=""updateChannelMemberTypeData(cycle)"">
                                                    </select>
                                                </div>
                                            </div>
                                        </div>
                                        <div class=""form-group"">
                                            <label for=""ddlCycleChannelType"">Channel Member Type</label>
                                            <div class=""row"">
                                                <div class=""col-md-8"">
                                                    <select class=""form-control input-sm"" id=""ddlCycleChannelType"" ng-model=""cycle.ChannelMemberType"" style=""display:inline;"" ng-options=""value.ID as value.DisplayName for (key, value) in cycle.ChannelMemberTypeData"">
                                                    </sel");
            // The Frequency and Cycle Type lists use lowercase id/name keys, unlike the
            // ID/DisplayName keys of the sales-type lists, so their ng-options expressions differ.
            // New cycles start with FrequencyID 1, which preselects the entry whose id is 1.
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
                                            <select class=""form-control input-sm"" id=""ddlFrequency"" ng-model=""cycle.FrequencyID"" ng-options=""value.id as value.name for (key, value) in FrequencyesList"">
");
            // Cycle Type select. New cycles start with CycleTypeID 1, so the entry with id 1 is
            // preselected.
            WriteLiteral(@"                                            </select>
                                        </div>
                                    </div>
                                    <div class=""col-md-2"">
                                        <div class=""form-group"">
                                            <label for=""ddlCycleType"">Cycle Type</label>
                                            <select class=""form-control input-sm"" id=""ddlCycleType"" ng-model=""cycle.CycleTypeID"" ng-options=""value.id as value.name for (key, value) in CycleTypesList"">
");
            // Delay is a plain number input bound to cycle.Lateness, with no min. New cycles start
            // at 0 days.
            WriteLiteral(@"                                            </select>
                                        </div>
                                    </div>
                                    <div class=""col-md-3"">
                                        <div class=""form-group"">
                                            <label for=""numLateness"">Delay (in Days)</label>
                                            <input type=""number"" class=""form-control  input-sm"" id=""numLateness"" placeholder=""Lateness"" title=""Help text shold be here bla bla bla."" ng-model=""cycle.Lateness"">
                                        </div>
                                    </div>
                                    <div class=""col-md-1""></div>
                                    <div class=""col-md-2"">
                                        <div class=""form-group"">
                                            <label for=""timeExecTime"">Execution Time</label>
                                            <div class=""dropdown"">
  ");
            // Execution time is kept as the string ExecutionTimeString, and new cycles start at
            // '12:00 AM'. The dropdown picker writes in the NGTimePicker format from
            // globalResources. saveCycle copies this string into ExecutionTime just before
            // posting.
            WriteLiteral(@"                                              <a class=""dropdown-toggle"" id=""timeExecutionTime"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                    <div class=""input-group"">
                                                        <input type=""text"" class=""form-control"" data-ng-model=""cycle.ExecutionTimeString""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                    </div>
                                                </a>
                                                <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                    <datetimepicker data-ng-model=""cycle.ExecutionTimeString"" data-datetimepicker-config=""getTimePickerConfig('#timeExecutionTime')"" />
                                                </ul>
                                            </div>
");
            // This Save button appears only for saved cycles (ID > 0) and disables while the cycle
            // form is invalid. Unsaved cycles use the Save at the bottom of the panel instead,
            // which also sends their schemas.
            WriteLiteral(@"                                        </div>
                                    </div>

                                </div>

                                <div class=""row"">
                                    <div class=""col-md-8"">
                                    </div>
                                    <div class=""col-md-4"">
                                        <button class=""btn btn-primary pull-right"" ng-disabled=""cycleForm{{cycle.ID}}.$invalid""
                                                ng-if=""cycle.ID >0"" ng-click=""saveCycle(cycle)"">
                                            <span class=""glyphicon glyphicon-floppy-disk"" aria-hidden=""true""></span> Save
                                        </button>
                                    </div>

                                </div>
                            </fieldset>

                            <br />
                            <fieldset>
                                <legend>
                         ");
            // New Schema inserts an unsaved schema at the top of this cycle's list. The red
            // warning shows while the list is empty, and saveCycle refuses a new cycle in that
            // state. promiseSchemas is one scope field shared by every cycle, so any schema load
            // shows this overlay in every expanded cycle.
            WriteLiteral(@"           <span class=""glyphicon glyphicon-cog""></span> Schemas
                                    <button class=""btn btn-success btn-xs pull-right"" ng-click=""addCycleSchema(cycle)""><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Schema</button>
                                </legend>
                                <div class=""col-md-5"" ng-if=""cycle.Schemas.length == 0"" style=""color: red"">
                                    <label class='control-label'>
                                        You must create at least one schema to add new cycle.
                                    </label>
                                </div>

                                <div class=""panel-group"" id=""accordionSchemas-{{cycle.ID}}"" role=""tablist"" aria-multiselectable=""true"" cg-busy=""promiseSchemas"">
                                    <div class=""panel panel-info"" ng-repeat=""schema in cycle.Schemas"">

                                        <div class=""panel-heading"" role=""tab"" id=""");
            // data-parent ties each schema panel to this cycle's accordion, so opening one schema
            // collapses the other open schema of the same cycle. Clicking the heading also calls
            // schemaItemSelected.
            WriteLiteral(@"heading-schema-{{schema.ID}}"" data-toggle=""collapse"" data-parent=""#accordionSchemas-{{cycle.ID}}"" data-target=""#collapse-schema-{{schema.ID}}"" aria-expanded=""true"" ng-click=""schemaItemSelected(schema)""
                                             aria-controls=""collapse-schema-{{schema.ID}}"">

                                            <h4 ng-if=""!schema.Name"" class=""panel-title ng-binding"">
                                                New Schema
                                                <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                                            </h4>
                                            <h4 ng-if=""schema.Name"" class=""panel-title"">
                                                {{schema.Name}}
                                                <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                                            </h4>
                                        </div>
                   ");
            // An unsaved schema (ID 0) opens expanded. Only one unsaved schema exists per cycle at
            // a time, so the form name schemaForm0 is unique within a cycle. addEditSchemaPromise
            // drives this panel's busy overlay.
            WriteLiteral(@"                     <div id=""collapse-schema-{{schema.ID}}"" class=""panel-collapse collapse"" ng-class=""{'in':{{schema.ID}}==0}"" role=""tabpanel"" aria-labelledby=""heading-schema-{{schema.ID}}"">
                                            <div class=""form-group"" ng-form isolate-form name=""schemaForm{{schema.ID}}"">

                                                <div class=""panel-body"" cg-busy=""addEditSchemaPromise"">
                                                    <fieldset>
                                                        <legend>
                                                            <span class=""glyphicon glyphicon glyphicon-info-sign""></span> Basic Info
                                                            <span style=""float:right"">  <input type=""checkbox"" id=""chkIsSchemaActive"" ng-model=""schema.Active"" /> Active </span>
                                                        </legend>
                                                        <div class=""row"">
                  ");
            // The Active checkbox binds schema.Active, which is true for new schemas. The schema
            // name is required: a blank name makes schemaForm{ID} invalid and disables both Save
            // Schema buttons of that schema.
            WriteLiteral(@"                                          <div class=""col-md-6"">


                                                                <div class=""form-group"">
                                                                    <label for=""txtSName"">Schema Name</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-11"">
                                                                            <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtSName-' + schema.ID }}"" placeholder=""Schema Name"" ng-model=""schema.Name"" name=""inputSchemaName"" required>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color:red; vertical");
            // Schema Type binds CalculationSpecificationID to the ID/Name entries of
            // CalculationSpecifications. New schemas start at 1.
            WriteLiteral(@"-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaName.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                                <div class=""form-group"">
                                                                    <label for=""ddlSchemaCalcSpecs"">Schema Type</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <select class=""form-control input-sm"" id=""ddlSchemaCalcSpecs"" ng-model=""schema.CalculationSpecificationID"" ng-options=""value.ID as value.Name for (key, value) in CalculationSpecifications"">
");
            WriteLiteral(@"                                                                            </select>
                                                                        </div>
                                                                    </div>
                                                                </div>
");
            WriteLiteral("\r\n");
            // The notification message select binds NotificationId to the id/name pairs in
            // NotificationIds. New schemas start with an empty string, so no entry is preselected.
            WriteLiteral(@"                                                                <div class=""form-group"">
                                                                    <label for=""notificationSelect"">Notification Message</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <select class=""form-control input-sm"" id=""notificationSelect"" ng-model=""schema.NotificationId"" ng-options=""value.id as value.name for (key, value) in NotificationIds"">
                                                                            </select>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""erro");
            WriteLiteral(@"r"" style=""color: red;vertical-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaMessage.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
");
            // The activation window and the applicable window are four text inputs, each paired
            // with a dropdown datetimepicker. getCycleSchemas rewrites the loaded values as
            // MM/DD/YYYY strings before they reach these inputs, so the text boxes always show
            // that form for loaded schemas.
            WriteLiteral(@"                                                                <div class=""form-group"">
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <label for=""dateApplicableFrom"">Activation Applicable From</label>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-11"">
                                                                                    <div class=""dropdown"">
                                                                                        <a class=""dropdown-toggle"" id=""dateActivationApplicableFrom"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                            <div");
            // The picker config stops at day level (minView 'day') and uses the NGDatePicker model
            // format. The selector passed in names the toggle element that the dropdown belongs
            // to.
            WriteLiteral(@" class=""input-group"">
                                                                                                <input type=""text"" class=""form-control"" data-ng-model=""schema.ActivationApplicableFrom""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                            </div>
                                                                                        </a>
                                                                                        <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                            <datetimepicker data-ng-model=""schema.ActivationApplicableFrom"" data-datetimepicker-config=""getDatetimePickerConfig('#dateActivationApplicableFrom')"" />
                                                                                        </ul>
                                            ");
            WriteLiteral(@"                                        </div>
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
            // For Activation Applicable To, the toggle id dateActivationApplicableTo matches the
            // selector passed to getDatetimePickerConfig just below.
            WriteLiteral(@"                              <a class=""dropdown-toggle"" id=""dateActivationApplicableTo"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                                <div class=""input-group"">
                                                                                                    <input type=""text"" class=""form-control"" data-ng-model=""schema.ActivationApplicableTo""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                                </div>
                                                                                            </a>
                                                                                            <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                                <datetimepicker data-n");
            WriteLiteral(@"g-model=""schema.ActivationApplicableTo"" data-datetimepicker-config=""getDatetimePickerConfig('#dateActivationApplicableTo')"" />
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
            // Applicable From and Applicable To belong to the schema itself. New schemas start
            // with both set to null, so these inputs stay empty until a date is picked.
            WriteLiteral(@"                                        <div class=""col-md-6"">
                                                                            <label for=""dateApplicableFrom"">Applicable From</label>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-11"">
                                                                                    <div class=""dropdown"">
                                                                                        <a class=""dropdown-toggle"" id=""dateApplicableFrom"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                            <div class=""input-group"">
                                                                                                <input type=""text"" class=""form-control"" data-ng-model=""schema.ApplicableFrom""><span class=""input-grou");
            WriteLiteral(@"p-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                            </div>
                                                                                        </a>
                                                                                        <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                            <datetimepicker data-ng-model=""schema.ApplicableFrom"" data-datetimepicker-config=""getDatetimePickerConfig('#dateApplicableFrom')"" />
                                                                                        </ul>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                              ");
            WriteLiteral(@"                                          </div>
                                                                        <div class=""col-md-6"">
                                                                            <div class=""form-group"">
                                                                                <label for=""dateApplicableTo"">Applicable To</label>
                                                                                <div class=""row"">
                                                                                    <div class=""col-md-11"">
                                                                                        <div class=""dropdown"">
                                                                                            <a class=""dropdown-toggle"" id=""dateApplicableTo"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                                <div class=""input-grou");
            WriteLiteral(@"p"">
                                                                                                    <input type=""text"" class=""form-control"" data-ng-model=""schema.ApplicableTo""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                                </div>
                                                                                            </a>
                                                                                            <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                                <datetimepicker data-ng-model=""schema.ApplicableTo"" data-datetimepicker-config=""getDatetimePickerConfig('#dateApplicableTo')"" />
                                                                                            </ul>
                                                                          ");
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
            // The foreign name is required, as the main schema name is, and an empty value
            // disables saving.
            WriteLiteral(@"                   <div class=""col-md-11"">
                                                                            <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtSForeignName-' + schema.ID }}"" placeholder=""Foreign Name"" ng-model=""schema.ForeignName"" name=""inputSchemaForeginName""
                                                                                   required>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color: red; vertical-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaForeginName.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                ");
            WriteLiteral(@"                                </div>
");
            // Update Reason exists only for saved schemas, because ng-if removes it when ID is 0.
            // Since it is required, every edit to a saved schema needs a reason before Save Schema
            // enables. Unsaved schemas are not blocked by it.
            WriteLiteral(@"                                                                <div class=""form-group"" ng-if=""schema.ID > 0"">
                                                                    <label for=""txtUpdateReason"">Update Reason</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-11"">
                                                                            <textarea id=""txtUpdateReason"" placeholder=""enter the update reason"" class=""form-control input-sm"" rows=""3"" ng-model=""schema.UpdateReason""
                                                                                      name=""inputSchemaUpdateReason"" required></textarea>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                         ");
            WriteLiteral(@"                   <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaUpdateReason.$error.required"">*</span>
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
            // View History and this Save Schema appear only when both the cycle and the schema are
            // saved. View History opens the history modal and sets SelectedSchema, whose
            // ChangeLogs fill the table. This Save goes through the update path of saveSchema.
            WriteLiteral(@"ight"">
                                                                    <button class=""btn btn-info"" data-toggle=""modal"" data-target=""#schemaHistoryModal"" ng-if=""cycle.ID>0 && schema.ID>0"" ng-click=""viewSchemaHistory(schema)"">
                                                                        View History
                                                                    </button>
                                                                    <button class=""btn btn-success"" ng-if=""cycle.ID>0 && schema.ID>0"" ng-disabled=""schemaForm{{schema.ID}}.$invalid"" ng-click=""saveSchema(schema,cycle)"">Save Schema</button>
                                                                </div>
                                                            </div>
                                                        </div>
                                                    </fieldset>
                                                    <br />
                                                    <fields");
            // New Element inserts an unsaved element at the top of this schema. It does so only
            // when the current top element has a non-blank name and non-blank rules. The warning
            // shows while the schema has no elements, and saveSchema refuses a new schema in that
            // state.
            WriteLiteral(@"et>
                                                        <legend>
                                                            Elements and Rules
                                                            <button class=""btn btn-success btn-xs pull-right"" ng-click='addSchemaElement(schema)'><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Element</button>
                                                        </legend>

                                                        <div class=""col-md-5"" ng-if=""schema.CommissionElements.length==0"" style=""color: red"">
                                                            <label class='control-label'>
                                                                You must create at least one element to add new cycle.
                                                            </label>
                                                        </div>
                                                        <div class=""panel-group"" i");
            // The elements accordion is keyed by the schema's ID, so each schema's elements
            // collapse independently of the other schemas.
            WriteLiteral(@"d=""accordionElements-{{schema.ID}}"" role=""tablist"" aria-multiselectable=""true"">
                                                            <div class=""panel panel-success"" ng-repeat=""element in schema.CommissionElements"">
                                                                <div class=""panel-heading"" role=""tab"" id=""heading-element-{{element.ID}}"" data-toggle=""collapse"" data-parent=""#accordionElements-{{schema.ID}}"" data-target=""#collapse-element-{{element.ID}}"" aria-
                                                                     expanded=""true"" aria-controls=""collapse-element-{{element.ID}}"">
                                                                    <h4 class=""panel-title"" ng-if=""!element.Name"">
                                                                        New Element
                                                                    </h4>
                                                                    <h4 class=""panel-title"" ng-if=""element.Name"">
           ");
            // An unsaved element (ID 0) opens expanded. It has its own form, elementForm{ID},
            // whose validity controls Save Element. addEditElementPromise drives the busy overlay.
            WriteLiteral(@"                                                             {{element.Name}}
                                                                        <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                                                                    </h4>
                                                                </div>
                                                                <div id=""collapse-element-{{element.ID}}"" ng-class=""{'panel-collapse collapse in':{{element.ID}}==0}"" class=""panel-collapse collapse"" role=""tabpanel"" aria-labelledby=""heading-{{element.ID}}"">
                                                                    <div class=""form-group"" ng-form isolate-form name=""elementForm{{element.ID}}"">
                                                                        <div class=""panel-body"" cg-busy=""addEditElementPromise"">
                                                                            <div class=""row"">
                        ");
            // The element name is required and disables Save Element while it is empty.
            WriteLiteral(@"                                                        <div class=""col-md-6"">
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEName"">Name</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtEName-' + element.ID }}"" placeholder=""Name"" ng-model=""element.Name"" name=""inputElementName"" required>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style");
            WriteLiteral(@"=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.ID}}.inputElementName.$error.required"">*</span>
                                                                                            </div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEOrdinal"">Sequence</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
 ");
            // Sequence binds element.Ordinal with min 0. AngularJS sets the model to undefined
            // while the entered number is below min, and ng-model overrides the static value="0".
            WriteLiteral(@"                                                                                               <input class=""form-control"" type=""number"" id=""txtEOrdinal"" value=""0"" ng-model=""element.Ordinal"" name=""inputOrdinal"" min=""0"">
                                                                                            </div>
                                                                                            <div class=""col-md-1""></div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.IsEssential"" />
                                      ");
            // IsEssential and IsHidden are plain booleans; new elements start with both false.
            WriteLiteral(@"                                                      Mandatory commission element
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.IsHidden"" />
                                                                                            Hide from reports
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""f");
            // Define Rules opens the rule builder modal with a static backdrop and keyboard
            // closing turned off, so a click outside or Esc doesn't close it. The click first runs
            // defineElementRules, which selects the element, starts loading the lookups and
            // prepares RuleBuilderDataObj.
            WriteLiteral(@"orm-group"">
                                                                                        <button ng-click=""defineElementRules(cycle, schema, element)"" class=""btn btn-success"" data-toggle=""modal"" data-target=""#modalRuleBuilder"" data-backdrop=""static"" data-keyboard=""false"">
                                                                                            Define Rules
                                                                                        </button>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-if=""element.ID > 0"">
                                                                                        <label for=""txtElementUpdateReason"">Update Reason</label>
                                                                                        <div class=""row"">
                                                      ");
            // The element's Update Reason appears only for saved elements and is required, in the
            // same way as the schema's reason.
            WriteLiteral(@"                                      <div class=""col-md-11"">
                                                                                                <textarea id=""txtElementUpdateReason"" placeholder=""enter the update reason"" class=""form-control input-sm"" rows=""3"" ng-model=""element.UpdateReason""
                                                                                                          name=""inputElementUpdateReason"" required></textarea>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.ID}}.inputElementUpdateReason.$error.required"">*</span>
                                                            ");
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
            // The element's foreign name is required and disables Save Element while it is empty.
            WriteLiteral(@"form-control input-sm"" ng-attr-id=""{{ 'txtEForeignName-' + element.ID }}"" placeholder=""Foreign Name"" ng-model=""element.ForeignName""
                                                                                                       name=""inputElementForeginName"" required>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.ID}}.inputElementForeginName.$error.required"">*</span>
                                                                                            </div>
                                                                                        </div>
                                                      ");
            // Value binds element.Weight with min 0, and new elements start at 0.
            WriteLiteral(@"                              </div>
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEWeight"">Value (");
            // Write HTML-encodes the currency code into the label text.
            Write(Currency);
            WriteLiteral(@")</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input class=""form-control"" type=""number"" id=""txtEWeight"" value=""0"" ng-model=""element.Weight"" min=""0"" />
                                                                                            </div>
                                                                                            <div class=""col-md-1""></div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""form-group"">
                                                                   ");
            // Max Weight is a text input, not a number input, so MaxWeight stays a string. New
            // elements start with an empty string.
            WriteLiteral(@"                     <label for=""txtMaxWeight"">Max Weight (");
            Write(Currency);
            WriteLiteral(@")</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input class=""form-control"" type=""text"" id=""txtMaxWeight""");
            // Writes the value attribute of the Max Weight input with no value parts, so the
            // output is an empty value="" and ng-model supplies what is shown.
            BeginWriteAttribute("value", " value=\"", 57578, "\"", 57586, 0);
            EndWriteAttribute();
            // AllowMultiEvaluation is a plain checkbox. addSchemaElement doesn't set it, so it
            // starts undefined and shows unticked.
            WriteLiteral(@" ng-model=""element.MaxWeight"" />
                                                                                            </div>
                                                                                            <div class=""col-md-1""></div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.AllowMultiEvaluation"" />
                                                                                            Allow multi evaluation
                                                                                        </label>
  ");
            // The notification options show only while ShowElementNotificationOptions is true, and
            // the controller starts it at false. ng-show hides the elements rather than removing
            // them, so their bound values remain on the element and are posted with it.
            WriteLiteral(@"                                                                                  </div>
                                                                                    <div class=""checkbox"" ng-show=""ShowElementNotificationOptions"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" checked ng-model=""element.EnableNotifications"" />
                                                                                            Enable instant notifications
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-show=""ShowElementNotificationOptions"">
                                                           ");
            // The notification type is disabled unless EnableNotifications is ticked. New elements
            // preselect the first id of NotificationEventList.
            WriteLiteral(@"                             <label for=""ddlENotificationType"">Notification Type</label>
                                                                                        <select class=""form-control input-sm"" id=""ddlENotificationType"" ng-model=""element.NotificationEventId"" ng-disabled=""!element.EnableNotifications"" ng-options=""value.id as value.name for (key, value) in NotificationEventList"">
");
            // The message textarea edits NotificationMessage[0], the single LanguageId 1 entry
            // that addSchemaElement creates. saveElement rejects the element when notifications
            // are on and this text is blank.
            WriteLiteral(@"                                                                                        </select>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-show=""ShowElementNotificationOptions"">
                                                                                        <label for=""txtEMessage"">Notification Message</label>
                                                                                        <textarea id=""txtEMessage"" class=""form-control input-sm"" rows=""3"" ng-model=""element.NotificationMessage[0].MessageText""
                                                                                                  name=""inputElementNotificationMessage"" ng-disabled=""!element.EnableNotifications""></textarea>
                                                                                    </div>
                                             ");
            // Cancel removes index 0 of the schema's elements, which is where addSchemaElement
            // always puts the unsaved one. Save Element needs both the cycle and the schema saved.
            // Elements of an unsaved schema are sent with saveSchema, and those of an unsaved
            // cycle with saveCycle.
            WriteLiteral(@"                                   </div>
                                                                            </div>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-12"">
                                                                                    <div class=""pull-right"">
                                                                                        <button class=""btn btn-danger"" ng-if=""element.ID == 0"" ng-click=""CancelSchemaElements(schema)""><span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Cancel</button>
                                                                                        <button class=""btn btn-success"" data-toggle=""modal"" ng-if=""(cycle.ID>0)&&(schema.ID>0)"" ng-click=""saveElement(element, schema, cycle)"" ng-disabled=""elementForm{{element.ID}}.$invalid"">
                                             ");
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
            // Cancel removes the unsaved schema at index 0 of the cycle. This Save handles new
            // schemas only and needs the cycle saved already; a new cycle's schema is sent
            // together with the cycle.
            WriteLiteral(@"                                                    <div class=""pull-right"">
                                                        <button class=""btn btn-danger"" ng-if=""schema.ID == 0"" ng-click=""CancelCycleSchema(cycle)""><span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Cancel</button>
                                                        <button class=""btn btn-success"" data-toggle=""modal"" ng-if=""cycle.ID>0 && schema.ID <=0"" ng-disabled=""schemaForm{{schema.ID}}.$invalid"" ng-click=""saveSchema(schema,cycle)"">Save Schema</button>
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
            // Bottom controls for an unsaved cycle: Cancel drops index 0 of Cycles, and Save runs
            // the add path of saveCycle. Save disables while the cycle form is invalid.
            WriteLiteral(@"                <div class=""col-md-4"">
                                    <div class=""pull-right"">
                                        <button class=""btn btn-danger"" ng-if=""cycle.ID ==0"" ng-click=""CancelCycle()"">
                                            <span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Cancel
                                        </button>
                                        <button class=""btn btn-primary"" ng-disabled=""cycleForm{{cycle.ID}}.$invalid""
                                                ng-if=""cycle.ID <=0"" ng-click=""saveCycle(cycle)"">
                                            <span class=""glyphicon glyphicon-floppy-disk"" aria-hidden=""true""></span> Save
                                        </button>
                                    </div>

                                </div>
                            </div>
                        </div>
                    </div>
                </div>
            </div>
        </div>
");
            // The suspensions modal works on SelectedSchema.Suspensions. Ticking a row sets its
            // isDelete flag, and Remove splits ticked rows off into deleteCodeList. The modal's
            // cg-busy follows SuspensionPromice, which addSuspensionDealer sets while it checks a
            // dealer code.
            WriteLiteral(@"
        <br />
        <br />



    </fieldset>

    <!-- Suspension List Modal -->
    <div class=""modal fade"" id=""suspensionsModal"" tabindex=""-1"" role=""dialog"" aria-labelledby=""suspensionsModalLabel"" ng-form name=""suspensionsForm"">
        <div class=""modal-dialog"" role=""document"">
            <div class=""modal-content"" cg-busy=""SuspensionPromice"">
                <div class=""modal-header"">
                    <button type=""button"" class=""close"" data-dismiss=""modal"" aria-label=""Close""><span aria-hidden=""true"">&times;</span></button>
                    <h4 class=""modal-title"" id=""suspensionsModalLabel"">Suspensions List</h4>
                </div>
                <div class=""modal-body"">
                    <table class=""table table-condensed table-hover popup-grid"">
                        <thead>
                            <tr>
                                <th></th>
                                <th>Code</th>
                                <th>From</th>
                      ");
            // Rows list the dealer code and the period, with both dates shown through the jsonDate
            // filter.
            WriteLiteral(@"          <th>To</th>
                                <th>
                                    <button type=""button"" class=""btn btn-xs btn-danger pull-right"" ng-click=""removeSuspension(SelectedSchema.Suspensions)"">
                                        <span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Remove
                                    </button>
                                </th>
                            </tr>
                        </thead>
                        <tbody>
                            <tr ng-repeat=""sus in SelectedSchema.Suspensions"">
                                <td>
                                    <input type=""checkbox"" ng-model=""sus.isDelete"" />
                                </td>
                                <td>{{sus.DealerCode}}</td>
                                <td>{{sus.StartDate | jsonDate}}</td>
                                <td colspan=""2"">{{sus.EndDate | jsonDate}}</td>
                            </tr>
          ");
            // Dealer code and reason are both required. The modal's single suspensionsForm
            // disables Add while either is empty.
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
            // type=date inputs bind Date objects. addSuspensionDealer compares the two directly,
            // so the start must fall before the end.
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
            // IsActive defaults to true. Cancel calls clearSusData, which sets SuspensionsObj to
            // null. Add passes the current SuspensionsObj to addSuspensionDealer.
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
            // For a saved schema, Save posts the added and removed suspensions through
            // AddSuspensionList. For an unsaved schema, Close only keeps the list on
            // SelectedSchema, so saveCycle can later copy it into the new cycle's first schema.
            WriteLiteral(@"                     </button>
                                </div>
                            </div>
                        </div>
                    </div>
                </div>
                <div class=""modal-footer"" ng-if=""SelectedSchema.ID != 0"">
                    <button type=""button"" class=""btn btn-default"" data-dismiss=""modal"" ng-click=""AddSuspensionList(SelectedSchema.Suspensions)"">Save</button>
                </div>
                <div class=""modal-footer"" ng-if=""SelectedSchema.ID == 0"">
                    <button type=""button"" class=""btn btn-default"" ng-click=""onSuspensionModalClose(SelectedSchema.Suspensions)"" data-dismiss=""modal"">Close</button>
                </div>

            </div>
        </div>
    </div>

    <div class=""modal fade bd-example-modal-lg"" id=""schemaHistoryModal"" tabindex=""-1"" role=""dialog"" aria-labelledby=""schemaHistoryModalLabel"">
        <div class=""modal-dialog modal-lg"" role=""document"">
            <div class=""modal-content"">
            ");
            // The history modal summarises SelectedSchema's creation date and last update date,
            // both through jsonDate.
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
                                <td>{{SelectedSchema.CreationDate | jsonDate}}</td>
                            </tr>
");
            WriteLiteral(@"                            <tr>
                                <td><b>Last Updated On</b></td>
                                <td>{{SelectedSchema.LastUpdateDate | jsonDate}}</td>
                            </tr>
");
            // The header adds one Change column per change in ChangeLogs[index]. getMaxChangeIndex
            // points index at the entry with the most changes, so the header is as wide as the
            // widest row. The table renders only when at least one log entry exists.
            WriteLiteral(@"                        </tbody>
                    </table>
                    <strong>Change Details</strong>
                    <div style=""width:100%; overflow-y:scroll; max-height:400px"">
                        <table style=""width:100%;"" class=""table table-condensed table-hover popup-grid"" ng-if=""SelectedSchema.ChangeLogs.length > 0"">
                            <thead>
                                <tr>
                                    <th>Time</th>
                                    <th>Reason</th>
                                    <th ng-repeat=""change in SelectedSchema.ChangeLogs[index].Changes"">Change</th>
                                </tr>
                            </thead>
                            <tbody>
                                <tr ng-repeat=""entry in SelectedSchema.ChangeLogs"">
                                    <td><b><pre>{{entry.Time | jsonDate}}</pre></b></td>
                                    <td><b><pre>{{entry.Reason}}</pre></b></td>
        ");
            // Each change string gets its own cell; rows with fewer changes simply end early under
            // the header.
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
            // Renders the _RuleBuilder partial here. Begin pushes a new execution context for a
            // self-closing 'partial' tag, with a unique id string and empty child content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "467605c4ec0b0713c923b290296433cdbb0428bc2f345121a0d30298a3398f9770142", async() => {
            }
            );
            // A new PartialTagHelper is created for this render and registered on the context.
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
            // The partial name is taken from the static attribute, and adding the attribute as
            // well keeps it in the tag's attribute list.
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            // RunAsync processes the helper, which renders the named partial into the tag's
            // output.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If the helper left the content unmodified, the tag's own (empty) child content is
            // rendered as the content.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished tag output, then End pops the context back to the enclosing one.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral(@"

    <!-- Schema Dealers  Modal -->
");
            WriteLiteral(@"</div>

");
            // Registers the script block as the 'scripts' section, so it is written only where a
            // layout renders that section. It needs app to exist when it runs, and it needs
            // globalHelpers, globalResources, jQuery and Moment.js by the time its functions are
            // called.
            DefineSection("scripts", async() => {
                // MainCtrl is registered on the page-wide app module using array-style injection,
                // so renaming the parameters can't break the injected names. schemaIdToRemoveOrAdd
                // records the schema whose suspensions are being edited.
                WriteLiteral(@"
    <script type=""text/javascript"">
        // var arrTest = null;
        (function () {
            app.controller(""MainCtrl"", ['$scope', '$http', '$filter', '$timeout', function ($scope, $http, $filter, $timeout) {
                console.log($http);
                $scope.schemaIdToRemoveOrAdd = 0;

                $scope.BrandList = ");
                // Html.Raw writes each ViewBag value without encoding, so the value must already
                // be a valid JavaScript expression, usually JSON. Otherwise the whole script fails
                // to parse.
                Write(Html.Raw(ViewBag.Brand));
                // These assignments are line comments in the page's script. The values written
                // after // have no effect as long as they contain no line break.
                WriteLiteral(";\r\n\r\n                //$scope.RequesterClassesList = ");
                Write(Html.Raw(ViewBag.RequesterClassesList));
                WriteLiteral(";\r\n\r\n                //$scope.CrossSelling = ");
                Write(Html.Raw(ViewBag.RequesterClassesList));
                // CommissionCycleMerited feeds the cycle's Sales Type select; CommissionMerited is
                // kept on scope alongside it.
                WriteLiteral(";\r\n\r\n                $scope.CommissionMerited = ");
                Write(Html.Raw(ViewBag.CommissionTarget));
                WriteLiteral(";\r\n                $scope.CommissionCycleMerited = ");
                Write(Html.Raw(ViewBag.CommissionCycleTarget));
                // NotificationIds feeds the schema's Notification Message select.
                WriteLiteral(";\r\n\r\n                $scope.NotificationIds = ");
                Write(Html.Raw(ViewBag.NotificationIds));
                // The ProductTypes value lands after // on the same script line, so it has no
                // effect unless it contains a line break.
                WriteLiteral(";\r\n\r\n                //commented by jordan $scope.ProductTypeList = ");
                Write(Html.Raw(ViewBag.ProductTypes));
                // Settings for a channels multiselect widget: the template, id property, search
                // field and scroll options are read by that widget, not by this controller.
                WriteLiteral(@";
                //arrTest = $scope.ProductTypeList;
                // $scope.selected_products = [];
                //$scope.selected_products_settings = {
                //    template: '<b>{{option.Name}}</b>',
                //    idProp:'Id',
                //    searchField: 'Name',
                //    enableSearch: false,
                //    selectionLimit: 0,
                //    scrollableHeight: '150px',
                //    scrollable: true,
                //    selectedToTop: true // Doesn't work
                //    };

                $scope.selected_channels_settings = {
                    template: '<b>{{option.Name}}</b>',
                    idProp: 'Id',
                    searchField: 'Name',
                    enableSearch: false,
                    selectionLimit: 0,
                    scrollableHeight: '300px',
                    scrollable: true,
                    selectedToTop: true, // Doesn't work,
                    buttonClasses: ""form");
                // NotificationEventList must be non-empty, because addSchemaElement reads the id
                // of its first entry.
                WriteLiteral("-control input-sm\"\r\n                };\r\n\r\n                $scope.selected_products_customTexts = { buttonDefaultText: 'Select Products' };\r\n\r\n                $scope.NotificationEventList = ");
                Write(Html.Raw(ViewBag.NotificationEvents));
                // FrequencyEnum and CycleTypes become the Frequency and Cycle Type lists, both
                // keyed by id/name.
                WriteLiteral(";\r\n\r\n                $scope.FrequencyesList = ");
                Write(Html.Raw(ViewBag.FrequencyEnum));
                WriteLiteral(";\r\n\r\n                $scope.CycleTypesList = ");
                Write(Html.Raw(ViewBag.CycleTypes));
                WriteLiteral(";\r\n                //$scope.ChannelTypesList = ");
                Write(Html.Raw(ViewBag.ChannelType));
                // CalculationSpecifications feeds the Schema Type select, keyed by ID/Name.
                WriteLiteral(";\r\n\r\n                $scope.CalculationSpecifications = ");
                Write(Html.Raw(ViewBag.CalculationSpecifications));
                // Shared selection state: SelectedSchema serves the suspension and history modals
                // and defineElementRules, and SelectedElement serves the rule builder. Cycles
                // stays empty until getCycles fills it. ServerUrls collects every endpoint the
                // controller posts to.
                WriteLiteral(@";


                $scope.selected_channels_customTexts = { buttonDefaultText: 'Channels' };


                $scope.SelectedSchema = null;

                $scope.SelectedElement = null;

                $scope.Cycles = [];


                $scope.ShowElementNotificationOptions = false;

                var ServerUrls = {
                    GetAllCycles: """);
                // Each URL is resolved on the server against the current controller. Write
                // HTML-encodes it into a JavaScript string literal.
                Write(Url.Action("GetAllCycles"));
                WriteLiteral("\",\r\n                    GetCycleSchemas: \"");
                Write(Url.Action("GetCycleSchemas"));
                WriteLiteral("\",\r\n                    UpdateSchema: \"");
                Write(Url.Action("UpdateSchema"));
                WriteLiteral("\",\r\n                    AddSchema: \"");
                Write(Url.Action("AddSchema"));
                WriteLiteral("\",\r\n                    AddElement: \"");
                Write(Url.Action("AddElement"));
                WriteLiteral("\",\r\n                    UpdateElement: \"");
                Write(Url.Action("UpdateElement"));
                WriteLiteral("\",\r\n                    GetDealerSuspensionList: \"");
                Write(Url.Action("GetDealerSuspensionList"));
                WriteLiteral("\",\r\n                    AddDealerCode: \"");
                Write(Url.Action("AddDealerCode"));
                WriteLiteral("\",\r\n                    AddSuspensionList: \"");
                Write(Url.Action("AddSuspensionList"));
                WriteLiteral("\",\r\n                    DeleteSuspendedDealers: \"");
                Write(Url.Action("DeleteSuspendedDealers"));
                WriteLiteral("\",\r\n                    AddCycle: \"");
                Write(Url.Action("AddCycle"));
                WriteLiteral("\",\r\n                    UpdateCycle: \"");
                Write(Url.Action("UpdateCycle"));
                WriteLiteral("\",\r\n                    GetLookups: \"");
                // GetLookups is the only action resolved on the RuleBuilder controller.
                Write(Url.Action("GetLookups", "RuleBuilder"));
                WriteLiteral("\",\r\n                    GetHierarchyTypes: \"");
                Write(Url.Action("GetHierarchyTypes"));
                // getCurrentDate returns today at local midnight unless isWithTime is truthy, in
                // which case it returns the current moment. setHours returns a timestamp, which is
                // why the result is wrapped in another new Date.
                WriteLiteral(@"""
                };
                var getCurrentDate = function (isWithTime) {
                    if (typeof isWithTime == 'undefined' || !isWithTime) {
                        return new Date((new Date()).setHours(0, 0, 0, 0));
                    } else {
                        return new Date();
                    }
                };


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
                    }).p");
                // alert selects an option by its visible text in the frequency, cycle type and
                // schema type selects. It sets the DOM selected property directly, outside the
                // AngularJS models.
                WriteLiteral(@"rop('selected', true);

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
                    return");
                // getTimePickerConfig starts at hour view and stops at minutes. getCycles replaces
                // Cycles with the server list, dropping any unsaved cycle, then fires one
                // GetHierarchyTypes request per cycle. promiseCycles tracks only the first
                // request, so the overlay clears before each cycle's ChannelMemberTypeData
                // arrives.
                WriteLiteral(@" {
                        minView: 'day',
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
                    $scope.promiseCycles = $http.post(ServerUrls.GetAllCycles, {})
                        .then(function (response) {
                            $scope.Cycles = response.data;
                            $scope.Cycles.forEach(function (cycle) {
                                $http.post(ServerUrls.GetHierarchyTypes + '?salesType=' + encodeURIComponent");
                // getCycleSchemas posts cycleId form-encoded through $.param, with the matching
                // content type, so the action receives ordinary form fields.
                WriteLiteral(@"(cycle.ChannelMemberSalesType))
                                    .then(function (response) {
                                        cycle.ChannelMemberTypeData = response.data
                                    });
                            });
                        });
                };



                $scope.getCycleSchemas = function (cycle) {


                    var data = $.param({
                        cycleId: cycle.ID
                    });

                    var config = {
                        headers: {
                            'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                        }
                    };

                    $scope.promiseSchemas = $http.post(ServerUrls.GetCycleSchemas, data, config)
                        .then(function (response) {

                            response.data.forEach(element => {

                                if (element.ActivationApplicableFrom != null) {

            ");
                // Each loaded date is rewritten to MM/DD/YYYY in local time. getMonth is
                // zero-based, hence the +1, and padStart adds leading zeros, so the fifth day of
                // the third month becomes '03/05/' followed by the year. Null dates are left as
                // they are.
                WriteLiteral(@"                        var d = new Date(element.ActivationApplicableFrom);
                                    element.ActivationApplicableFrom = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                if (element.ActivationApplicableTo != null) {
                                    var d = new Date(element.ActivationApplicableTo);
                                    element.ActivationApplicableTo = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                //if(element.PhysicalFormApplicableFrom != null){
                                //    var d = new Date(element.PhysicalFormApplicableFrom);
                                //    element.PhysicalFormApplicableFrom = d.getDate().toString().padStart(2, '0') + '/' + (d.getMonth() + 1).toStrin");
                WriteLiteral(@"g().padStart(2, '0')  + '/' + d.getFullYear();
                                //}

                                //if(element.PhysicalFormApplicableTo != null){
                                //    var d = new Date(element.PhysicalFormApplicableTo);
                                //    element.PhysicalFormApplicableTo = d.getDate().toString().padStart(2, '0') + '/' + (d.getMonth() + 1).toString().padStart(2, '0')  + '/' + d.getFullYear();
                                //}

                                if (element.ApplicableFrom != null) {
                                    var d = new Date(element.ApplicableFrom);
                                    element.ApplicableFrom = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                if (element.ApplicableTo != null) {
                                    var d = new Date(element.ApplicableTo);
                ");
                // Only the four date fields are reformatted. The converted list then replaces
                // cycle.Schemas in one assignment, which discards any unsaved schema of that
                // cycle.
                WriteLiteral(@"                    element.ApplicableTo = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                            });

                            cycle.Schemas = response.data;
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
                    //    $scope.selected_products =");
                // saveSchema sends Products and RequesterClasses exactly as they stand on the
                // schema object.
                WriteLiteral(@" schema.Products;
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
                    //schemaObj.RequesterClasses = $scope.selected_channels;
    ");
                // saveSchema first scans every element. Any element that fails the notification
                // check shows a message and clears isValid, and that stops the whole save.
                WriteLiteral(@"                //console.log(schemaObj.Products);
                    angular.forEach(schemaObj.CommissionElements, function (elementObj) {
                        if ((elementObj.EnableNotifications == true && elementObj.NotificationMessage[0] == undefined) || (elementObj.EnableNotifications == true && (elementObj.NotificationMessage[0].MessageText).trim() == """")) {
                            globalHelpers.showMessage(""Please enter the notification message for element."");
                            isValid = false;
                        }
                        else {
                            if (elementObj.EnableNotifications == true) {
                                if ((elementObj.NotificationMessage[0].MessageText).trim() == """") {
                                    elementObj.NotificationMessage[0].MessageText = "" "";
                                }
                            }
                        }
                    });

                    if (isValid == true) {
     ");
                // A saved schema goes through jQuery.post, whose promise resolves with the
                // response body itself, hence response.Message and response.IsSuccess rather than
                // response.data. A successful update reloads the cycle's schemas.
                WriteLiteral(@"                   if (schemaObj.ID > 0) {
                            var data = $.param({
                                schema: schemaObj
                            });

                            var config = {
                                headers: {
                                    'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                }
                            };

                            $scope.addEditSchemaPromise = jQuery.post(ServerUrls.UpdateSchema, data, config)
                                .then(function (response) {
                                    globalHelpers.showMessage(response.Message);

                                    if (response.IsSuccess) {
                                        $scope.getCycleSchemas(cycle);
                                    }
                                });
                        }
                        else if (schemaObj.ID <= 0) {
                            if (sch");
                // A new schema needs at least one element. It is posted as oSchema, and $.param
                // encodes its nested elements, suspensions and messages in bracket notation such
                // as oSchema[CommissionElements][0][Name].
                WriteLiteral(@"emaObj.CommissionElements.length > 0) {

                                var data = $.param({
                                    oSchema: schemaObj
                                });

                                var config = {
                                    headers: {
                                        'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                    }
                                };

                                $scope.addEditSchemaPromise = $http.post(ServerUrls.AddSchema, data, config)
                                    .then(function (response) {
                                        globalHelpers.showMessage(response.data.Message);
                                        if (response.data.IsSuccess) {
                                            $scope.getCycleSchemas(cycle);
                                        }
                                    });
                            }
                      ");
                // Otherwise the user is told to create an element. saveElement refuses an element
                // whose Rules is undefined, null or empty. When notifications are on, it also
                // refuses one whose first message is missing or blank.
                WriteLiteral(@"      else {
                                globalHelpers.showMessage(""You Must Create At Least One Element"");
                            }
                        }
                    }
                };

                $scope.saveElement = function (elementObj, schema, cycle) {

                    if (typeof elementObj.Rules == 'undefined' || elementObj.Rules == null || elementObj.Rules.length == 0) {
                        globalHelpers.showMessage(""Please define the rule(s) for this element."");
                    } else if ((elementObj.EnableNotifications == true && elementObj.NotificationMessage[0] == undefined) || (elementObj.EnableNotifications == true && (elementObj.NotificationMessage[0].MessageText).trim() == """")) {
                        globalHelpers.showMessage(""Please enter the notification message."");
                    }
                    else {
                        if (elementObj.EnableNotifications == true) {
                            if ((elementObj.Notifica");
                // An ID of 0 or below adds the element; any other ID updates it. Both post the
                // element form-encoded and, on success, reload the cycle's schemas so the element
                // comes back from the server.
                WriteLiteral(@"tionMessage[0].MessageText).trim() == """") {
                                elementObj.NotificationMessage[0].MessageText = "" "";
                            }
                        }

                        if (elementObj.ID <= 0) {
                            var data = $.param({
                                element: elementObj
                            });

                            var config = {
                                headers: {
                                    'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                }
                            };

                            $scope.addEditElementPromise = $http.post(ServerUrls.AddElement, data, config)
                                .then(function (response) {
                                    globalHelpers.showMessage(response.data.Message);
                                    if (response.data.IsSuccess) {
                                        $scope.getCycleSche");
                // The reload rebuilds cycle.Schemas, so a successful element save also drops any
                // unsaved schema of this cycle.
                WriteLiteral(@"mas(cycle);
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

                            $scope.addEditElementPromise = $http.post(ServerUrls.UpdateElement, data, config)
                                .then(function (response) {
                                    globalHelpers.showMessage(response.data.Message);
                                    if (response.data.IsSuccess) {
                                        $scope.getCycleSchemas(cycle);
                                    }
                                });
  ");
                // The default suspension is active and runs from today at midnight to tomorrow at
                // midnight, using moment to add one day, so the defaults pass the start-before-end
                // check.
                WriteLiteral(@"                      }
                    }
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

                    if (schema.ID <= 0) {
                        if ($scope.SelectedSchema == null) {
                            $scope.SelectedSchema = schema;
                            $scope.SelectedSchema.Suspensions = [];
                        }
                        else {
                            $scope.SelectedSchema.Suspensions = schema.Suspensions;
                        }
                    }
                    else {
                        var data = $.par");
                // renderSuspensions keeps the in-memory list for an unsaved schema. For a saved
                // schema it requests the list and assigns it when the response arrives.
                // SelectedSchema is set straight away, so the modal shows the previous or an empty
                // list until then.
                WriteLiteral(@"am({
                            schemaId: schema.ID
                        });

                        var config = {
                            headers: {
                                'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                            }
                        };

                        $http.post(ServerUrls.GetDealerSuspensionList, data, config)
                            .then(function (response) {
                                schema.Suspensions = response.data;
                            });
                    }
                    if (schema.Suspensions == null) {
                        schema.Suspensions = [];
                    }

                    $scope.SelectedSchema = schema;
                    $scope.schemaIdToRemoveOrAdd = schema.ID;
                };

                $scope.addSuspensionDealer = function (oSuspension) {

                    var isValid = true;

                    if (oSuspension.StartDate");
                // addSuspensionDealer first rejects a start date on or after the end date; equal
                // dates, for example, give the date message. It then rejects a dealer code already
                // in the list. Only the code is sent to AddDealerCode, and its IsSuccess decides
                // whether the entry is added.
                WriteLiteral(@" >= oSuspension.EndDate) {
                        globalHelpers.showMessage(""Make sure that the start date more than end date."");
                    }
                    else {
                        angular.forEach($scope.SelectedSchema.Suspensions, function (suspension) {
                            if (oSuspension.DealerCode == suspension.DealerCode) {
                                globalHelpers.showMessage(""This dealer is already exists!"");
                                isValid = false;
                            }

                        });

                        if (isValid == true) {
                            oSuspension.SchemaId = $scope.SelectedSchema.ID;

                            var data = $.param({
                                code: oSuspension.DealerCode
                            });

                            var config = {
                                headers: {
                                    'Content-Type': 'application/x-www-form-urlencode");
                // On success the entry is inserted at the top of the in-memory list with Id 0,
                // which marks it as new for AddSuspensionList, and the form resets to fresh
                // defaults. Nothing is stored for the schema yet.
                WriteLiteral(@"d;charset=utf-8;'
                                }
                            };

                            $scope.SuspensionPromice = $http.post(ServerUrls.AddDealerCode, data, config)
                                .then(function (response) {
                                    if (response.data.IsSuccess) {
                                        $scope.SelectedSchema.Suspensions.splice(0, 0, oSuspension);
                                        $scope.SuspensionsObj =
                                        {
                                            Id: 0,
                                            Name: '',
                                            DealerCode: '',
                                            Reason: '',
                                            IsActive: true,
                                            StartDate: getCurrentDate(),
                                            EndDate: moment(getCurrentDate()).add(1, 'd').toDate(),
                             ");
                // Otherwise the server's message is shown. onSuspensionModalClose writes the list
                // back onto SelectedSchema for an unsaved schema.
                WriteLiteral(@"               SchemaId: 0
                                        };
                                    }
                                    else {
                                        globalHelpers.showMessage(response.data.Message);
                                    }
                                });
                        }
                    }
                };

                $scope.onSuspensionModalClose = function (susList) {
                    $scope.SelectedSchema.Suspensions = susList;
                };

                $scope.AddSuspensionList = function (SuspensionsList) {
                    var newDataList = [];
                    $scope.isLegableDealer = false;
                    angular.forEach(SuspensionsList, function (v) {
                        if (v.Id == 0) {
                            $scope.isLegableDealer = true;
                            v.SchemaId = $scope.schemaIdToRemoveOrAdd;
                            newDataList.push(v);
          ");
                // AddSuspensionList sends only entries with Id 0, each stamped with
                // schemaIdToRemoveOrAdd. If there are none, no request is made.
                WriteLiteral(@"              }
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
                        $http.post(ServerUrls.AddSuspensionList, data, config).then(
                            function (response) {
                                globalHelpers.showMessage(response.data.Message);
                            });
                    }

                    if ($scope.deleteCodeList != undefined) {
                        var data = $.param({
                            deletedCodesList: $scope.deleteCodeList,
                            schemaId: $scope.schemaIdToRemoveOrAdd
                        });

");
                // Deleted codes go in a separate request that doesn't wait for the add.
                // deleteCodeList is then emptied, so the next Save doesn't send them again.
                WriteLiteral(@"                        var config = {
                            headers: {
                                'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                            }
                        };

                        $http.post(ServerUrls.DeleteSuspendedDealers, data, config)
                            .then(function (response) {
                                globalHelpers.showMessage(response.data.Message);
                            });
                        $scope.deleteCodeList = [];
                    }
                };

                $scope.addNewCycle = function () {

                    if ($scope.Cycles.length == 0 || $scope.Cycles[0].ID != 0) {
                        var newCycle =
                        {
                            ID: 0,
                            Name: '',
                            ForeignName: '',
                            FrequencyID: 1,
                            CycleTypeID: 1,
             ");
                // addNewCycle inserts at index 0 only when the first cycle isn't already unsaved,
                // which keeps at most one ID-0 cycle. Defaults are frequency and type 1, no
                // lateness, midnight execution, enabled, and no schemas.
                WriteLiteral(@"               Lateness: 0,
                            ExecutionTimeString: '12:00 AM',
                            IsEnabled: true,
                            Schemas: [],
                        }
                        $scope.Cycles.splice(0, 0, newCycle);
                    }
                };

                $scope.addCycleSchema = function (cycle) {

                    if (cycle.Schemas.length == 0 || cycle.Schemas[0].ID != 0) {
                        var SchemasObj = {
                            ID: 0,
                            CommissionCycleID: cycle.ID,
                            Name: '',
                            ForeignName: '',
                            NotificationId: '',
                            NotificationMessageId: 0,
                            NotificationMessages: [
                                {
                                    LanguageId: 1,
                                    MessageText: ''
                                },
          ");
                // addCycleSchema likewise keeps one unsaved schema at index 0. It seeds messages
                // for LanguageId 1 and 2, BrandId 1, CommissionMerited 'Dealer', an active state
                // and empty element and suspension lists.
                WriteLiteral(@"                      {
                                    LanguageId: 2,
                                    MessageText: ''
                                }
                            ],
                            BrandId: 1,
                            CommissionMerited: ""Dealer"",
                            RequesterClasses: [],
                            Products: null,
                            CommissionElements: [],
                            Suspensions: [],
                            Active: true,
                            CalculationSpecificationID: 1,
                            ApplicableFrom: null,
                            ApplicableTo: null,

                        };
                        cycle.Schemas.splice(0, 0, SchemasObj);
                    }
                };

                $scope.addSchemaElement = function (schema) {

                    if (schema.CommissionElements.length == 0 || ((schema.CommissionElements[0].Rules).trim() != '') && (sche");
                // addSchemaElement adds an element only when the list is empty or the top element
                // has non-blank rules and a non-blank name, so an unfinished element blocks
                // another one. Rules and RuleBuilderData start as empty strings.
                WriteLiteral(@"ma.CommissionElements[0].Name).trim() != '') {
                        var ElementObj = {
                            ID: 0,
                            Name: '',
                            ForeignName: '',
                            Ordinal: 0,
                            Weight: 0,
                            MaxWeight: '',
                            NotificationMessageId: 0,
                            NotificationEventId: $scope.NotificationEventList[0].id,
                            NotificationMessageId: 0,
                            IsEssential: false,
                            IsHidden: false,
                            SchemaID: schema.ID,
                            EnableNotifications: false,
                            NotificationMessage: [
                                {
                                    LanguageId: 1,
                                    MessageText: ''
                                }
                            ],
                            R");
                // clearSusData empties the suspension form object. removeSuspension keeps the
                // unticked suspensions and collects the ticked dealer codes. Each call starts
                // deleteCodeList afresh, so it holds the codes from the latest Remove click.
                WriteLiteral(@"ules: """",
                            RuleBuilderData: """",
                            UpdateReason: """"
                        }
                        schema.CommissionElements.splice(0, 0, ElementObj);

                    }
                };

                $scope.clearSusData = function () {
                    $scope.SuspensionsObj = {
                        Id: 0,
                        Name: '',
                        DealerCode: '',
                        Reason: '',
                        IsActive: true,
                        StartDate: getCurrentDate(),
                        EndDate: moment(getCurrentDate()).add(1, 'd').toDate(),
                        SchemaId: 0
                    };
                };

                $scope.removeSuspension = function (SuspensionsObj) {
                    var newDataList = [];
                    $scope.deleteCodeList = [];

                    angular.forEach($scope.SelectedSchema.Suspensions, function (v) {
                        if (!v.isDelete) {
                            newDataList.push(v);
                        }
                        if (v.isDelete) {
                            $scope.deleteCodeList.push(v.DealerCode);
                        }
                    });

                    $scope.SelectedSchema.Suspensions = newDataList;
                };

       ");
                // saveCycle copies ExecutionTimeString into ExecutionTime first. A new cycle must
                // have at least one schema. Only the first schema, at index 0, gets its
                // suspensions and elements checked and copied.
                WriteLiteral(@"         $scope.saveCycle = function (cycle) {

                    cycle.ExecutionTime = cycle.ExecutionTimeString;
                    var haveNotiMessage = true;

                    if (cycle.ID <= 0) {


                        if (cycle.Schemas.length == 0) {
                            globalHelpers.showMessage(""Must create at least one schema."");
                        }
                        else if (cycle.Schemas[0].CommissionElements == 0) {
                            globalHelpers.showMessage(""Must create at least one element."");
                        }
                        else {
                            if (cycle.Schemas[0].Suspensions.length != 0 && $scope.SelectedSchema.Suspensions != undefined) {
                                cycle.Schemas[0].Suspensions = $scope.SelectedSchema.Suspensions;
                            }

                            angular.forEach(cycle.Schemas[0].CommissionElements, function (elementObj) {

                                i");
                // An element with notifications on fails when its first message is missing or
                // blank. Any failure clears haveNotiMessage and stops the post.
                WriteLiteral(@"f ((elementObj.NotificationMessage[0] == undefined && elementObj.EnableNotifications == true) || ((elementObj.NotificationMessage[0].MessageText).trim() == """" && elementObj.EnableNotifications == true)) {
                                    globalHelpers.showMessage(""Please enter the notification message for element."");
                                    haveNotiMessage = false;
                                }
                                else {

                                    if (elementObj.EnableNotifications == true && (elementObj.NotificationMessage[0].MessageText).trim() == """") {
                                        elementObj.NotificationMessage[0].MessageText = "" "";
                                    }
                                }
                            });


                            if (haveNotiMessage == true) {

                                var data = $.param({
                                    oCycle: cycle, cycleSchemas: cycle.Schemas
             ");
                // The cycle and its schemas are posted together as oCycle and cycleSchemas.
                // Success reloads all cycles.
                WriteLiteral(@"                   });

                                var config = {
                                    headers: {
                                        'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                                    }
                                };

                                $scope.addEditCyclePromise = $http.post(ServerUrls.AddCycle, data, config)
                                    .then(function (response) {

                                        globalHelpers.showMessage(response.data.Message);

                                        if (response.data.IsSuccess) {

                                            $scope.getCycles();
                                        }
                                    });
                            }
                        }

                    }
                    else {
                        $scope.addEditCyclePromise = jQuery.post(ServerUrls.UpdateCycle, { oCycle: cycle })
      ");
                // A saved cycle is updated through jQuery.post, with the body directly in
                // response; schemas are not sent on this path. getMaxChangeIndex keeps the last
                // entry with the most changes: for counts 2, 3, 3 the index moves 0, 1, 2 and ends
                // at 2, and an empty log leaves it at 0.
                WriteLiteral(@"                      .then(function (response) {
                                globalHelpers.showMessage(response.Message);
                                if (response.IsSuccess) {
                                    $scope.getCycles();
                                }
                            });
                    }

                };

                $scope.index = 0;
                $scope.getMaxChangeIndex = function () {
                    var i, index = 0;
                    for (i = 0; i < $scope.SelectedSchema.ChangeLogs.length; i++) {
                        if ($scope.SelectedSchema.ChangeLogs[index].Changes.length <= $scope.SelectedSchema.ChangeLogs[i].Changes.length) {
                            index = i;
                        }
                    }
                    $scope.index = index;
                };

                $scope.viewSchemaHistory = function (schema) {
                    $scope.SelectedSchema = schema;
                    $scope.getMaxC");
                // updateChannelMemberTypeData passes the sales type in the query string through
                // encodeURIComponent and fills only this cycle's list.
                WriteLiteral(@"hangeIndex();
                };

                $scope.updateChannelMemberTypeData = function (cycle) {
                    // Get the selected value from the first select element
                    var selectedValue = cycle.ChannelMemberSalesType;

                    //var data = JSON.stringify({
                    //    A: selectedValue
                    //});

                    var config = {
                        headers: {
                            'Content-Type': 'application/json'
                        }
                    };
                    console.log(selectedValue);
                    $http.post(ServerUrls.GetHierarchyTypes + '?salesType=' + encodeURIComponent(selectedValue))
                        .then(function (response) {
                            cycle.ChannelMemberTypeData = response.data
                        });
                };

                //===============(Rule Builder Stuff)==================

                $scope.RuleBuilderLook");
                // initializeRuleBuilder posts the schema and stores the lookups it returns. With
                // IncludeTotalEarningsFeature it maps each schema ID in the cycle to its name, so
                // an unsaved schema appears under 0. Otherwise SchemasDictionary is set to null.
                WriteLiteral(@"ups = null;

                $scope.initializeRuleBuilder = function (cycle, schema) {

                    var data = $.param({
                        schema: schema
                    });

                    var config = {
                        headers: {
                            'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
                        }
                    };

                    $http.post(ServerUrls.GetLookups, data, config)
                        .then(function (response) {
                            $scope.RuleBuilderLookups = response.data;

                            if ($scope.RuleBuilderLookups.IncludeTotalEarningsFeature) {
                                $scope.RuleBuilderLookups.SchemasDictionary = {};
                                for (var i in cycle.Schemas) {
                                    $scope.RuleBuilderLookups.SchemasDictionary[cycle.Schemas[i].ID] = cycle.Schemas[i].Name;
                                }
       ");
                // EventsDictionary becomes a list of key/value pairs plus an autocomplete list
                // holding only the values. A null dictionary sets both lists to null.
                WriteLiteral(@"                     } else {
                                $scope.RuleBuilderLookups.SchemasDictionary = null;
                            }
                            debugger
                            if ($scope.RuleBuilderLookups.EventsDictionary != null) {
                                $scope.RuleBuilderLookups.EventsList = convertObjectToList($scope.RuleBuilderLookups.EventsDictionary);
                                $scope.RuleBuilderLookups.AutocompleteEventList = [];
                                for (var i in $scope.RuleBuilderLookups.EventsList) {
                                    $scope.RuleBuilderLookups.AutocompleteEventList.push($scope.RuleBuilderLookups.EventsList[i].value);
                                }
                            } else {
                                $scope.RuleBuilderLookups.EventsList = null;
                                $scope.RuleBuilderLookups.AutocompleteEventList = null;
                            }

                            if");
                // BillList is copied entry by entry into AutocompleteBillList. A null list sets
                // both to null.
                WriteLiteral(@" ($scope.RuleBuilderLookups.BillList != null) {
                                //$scope.RuleBuilderLookups.EventsList = convertObjectToList($scope.RuleBuilderLookups.BillList);
                                $scope.RuleBuilderLookups.AutocompleteBillList = [];
                                for (var i in $scope.RuleBuilderLookups.BillList) {
                                    $scope.RuleBuilderLookups.AutocompleteBillList.push($scope.RuleBuilderLookups.BillList[i]);
                                }
                            } else {
                                $scope.RuleBuilderLookups.BillList = null;
                                $scope.RuleBuilderLookups.AutocompleteBillList = null;
                            }

                            if ($scope.RuleBuilderLookups.RechargeList != null) {
                                //$scope.RuleBuilderLookups.EventsList = convertObjectToList($scope.RuleBuilderLookups.RechargeList);
                                $scope.RuleBuilderLookup");
                // RechargeList is handled the same way. defineElementRules sets SelectedSchema and
                // SelectedElement and starts the lookup load without waiting for it. It then
                // parses RuleBuilderData as JSON into RuleBuilderDataObj, and invalid JSON throws
                // at that point.
                WriteLiteral(@"s.AutocompleteRechargeList = [];
                                for (var i in $scope.RuleBuilderLookups.RechargeList) {
                                    $scope.RuleBuilderLookups.AutocompleteRechargeList.push($scope.RuleBuilderLookups.RechargeList[i]);
                                }
                            } else {
                                $scope.RuleBuilderLookups.RechargeList = null;
                                $scope.RuleBuilderLookups.AutocompleteRechargeList = null;
                            }
                        });
                };

                $scope.defineElementRules = function (cycle, schema, element) {
                    console.log(""defineElementRules ...."");
                    if (schema != null && element != null) {
                        $scope.SelectedSchema = schema;
                        $scope.SelectedElement = element;
                        $scope.initializeRuleBuilder(cycle, schema);
                        if (element.RuleBuilder");
                // Without stored data, a single default rule is built: active, haltable, with no
                // conditions, and an action that sets IsEligible to true.
                WriteLiteral(@"Data != null && element.RuleBuilderData.length > 0) {
                            $scope.SelectedElement.RuleBuilderDataObj = JSON.parse(element.RuleBuilderData);
                        }
                        else {
                            $scope.SelectedElement.RuleBuilderDataObj = [{
                                Name: 'Rule',
                                IsActive: true,
                                IsHaltable: true,
                                Conditions: [],
                                ThenActions: [{
                                    AssignedProperty: 'IsEligible',
                                    PropertyValue: null,
                                    ExplicitValue: 'true'
                                }],
                            }];
                        }
                    }
                };

                $scope.CancelCycle = function () {
                    $scope.Cycles.splice(0, 1);
                };

                $scope.Cance");
                // The cancel helpers always remove index 0, relying on unsaved items sitting
                // there. convertObjectToList keeps only own properties. As a function expression
                // it exists only after this assignment, which always runs before any lookup
                // response arrives.
                WriteLiteral(@"lCycleSchema = function (Cycle) {
                    Cycle.Schemas.splice(0, 1);
                };

                $scope.CancelSchemaElements = function (schemas) {
                    schemas.CommissionElements.splice(0, 1);
                };

                var convertObjectToList = function (obj) {
                    var list = [];
                    for (var key in obj) {
                        if (obj.hasOwnProperty(key)) {
                            list.push({ key: key, value: obj[key] });
                        }
                    }

                    return list;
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

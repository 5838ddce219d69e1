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
    using Microsoft.AspNetCore.Mvc.Routing;
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"23b148bafaaaad1c4ebc10424fa1ea7dd3ed3ad30d19dfa56d7ec26896d296cb", @"/Views/Home/Index.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"4e8db301861a75a6f8bd12ae6594514e8cbe412410c76a9a39f5f820ccccb3b2", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Home/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Home_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_RuleBuilder", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
  
    ViewData["Title"] = "Home Page";
    string Currency = "OMR";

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
                        <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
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
                                        <input type=""checkbox"" name=""chkIsCycleEnabled"" ng-model=""cycle.IsEnabled"" /> Active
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
                                                    <span class=""error"" style=""color:red; vertical-align: -webkit-baseline-middle"" ng-show=""cycleForm{{cycle.ID}}.inputName.$error.required"">*</span>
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
                                                <div class=""col-md-1"" style=""padding:0px"">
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
                                                    <select class=""form-control input-sm"" id=""ddlCycleSalesType"" ng-model=""cycle.ChannelMemberSalesType"" style=""display:inline;"" ng-options=""value.ID as value.DisplayName for (key, value) in CommissionCycleMerited"" ng-change=""updateChannelMemberTypeData(cycle)"">
                                                    </select>
                                                </div>
                                            </div>
                                        </div>
                                        <div class=""form-group"">
                                            <label for=""ddlCycleChannelType"">Channel Member Type</label>
                                            <div class=""row"">
                                                <div class=""col-md-8"">
                                                    <select class=""form-control input-sm"" id=""ddlCycleChannelType"" ng-model=""cycle.ChannelMemberType"" style=""display:inline;"" ng-options=""value.ID as value.DisplayName for (key, value) in cycle.ChannelMemberTypeData"">
                                                    </select>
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
                                            </select>
                                        </div>
                                    </div>
                                    <div class=""col-md-2"">
                                        <div class=""form-group"">
                                            <label for=""ddlCycleType"">Cycle Type</label>
                                            <select class=""form-control input-sm"" id=""ddlCycleType"" ng-model=""cycle.CycleTypeID"" ng-options=""value.id as value.name for (key, value) in CycleTypesList"">
                                            </select>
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
                                                <a class=""dropdown-toggle"" id=""timeExecutionTime"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                    <div class=""input-group"">
                                                        <input type=""text"" class=""form-control"" data-ng-model=""cycle.ExecutionTimeString""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                    </div>
                                                </a>
                                                <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                    <datetimepicker data-ng-model=""cycle.ExecutionTimeString"" data-datetimepicker-config=""getTimePickerConfig('#timeExecutionTime')"" />
                                                </ul>
                                            </div>
                                        </div>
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
                                    <span class=""glyphicon glyphicon-cog""></span> Schemas
                                    <button class=""btn btn-success btn-xs pull-right"" ng-click=""addCycleSchema(cycle)""><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Schema</button>
                                </legend>
                                <div class=""col-md-5"" ng-if=""cycle.Schemas.length == 0"" style=""color: red"">
                                    <label class='control-label'>
                                        You must create at least one schema to add new cycle.
                                    </label>
                                </div>

                                <div class=""panel-group"" id=""accordionSchemas-{{cycle.ID}}"" role=""tablist"" aria-multiselectable=""true"" cg-busy=""promiseSchemas"">
                                    <div class=""panel panel-info"" ng-repeat=""schema in cycle.Schemas"">

                                        <div class=""panel-heading"" role=""tab"" id=""heading-schema-{{schema.ID}}"" data-toggle=""collapse"" data-parent=""#accordionSchemas-{{cycle.ID}}"" data-target=""#collapse-schema-{{schema.ID}}"" aria-expanded=""true"" ng-click=""schemaItemSelected(schema)""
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
                                        <div id=""collapse-schema-{{schema.ID}}"" class=""panel-collapse collapse"" ng-class=""{'in':{{schema.ID}}==0}"" role=""tabpanel"" aria-labelledby=""heading-schema-{{schema.ID}}"">
                                            <div class=""form-group"" ng-form isolate-form name=""schemaForm{{schema.ID}}"">

                                                <div class=""panel-body"" cg-busy=""addEditSchemaPromise"">
                                                    <fieldset>
                                                        <legend>
                                                            <span class=""glyphicon glyphicon glyphicon-info-sign""></span> Basic Info
                                                            <span style=""float:right"">  <input type=""checkbox"" id=""chkIsSchemaActive"" ng-model=""schema.Active"" /> Active </span>
                                                        </legend>
                                                        <div class=""row"">
                                                            <div class=""col-md-6"">


                                                                <div class=""form-group"">
                                                                    <label for=""txtSName"">Schema Name</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-11"">
                                                                            <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtSName-' + schema.ID }}"" placeholder=""Schema Name"" ng-model=""schema.Name"" name=""inputSchemaName"" required>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color:red; vertical-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaName.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                                <div class=""form-group"">
                                                                    <label for=""ddlSchemaCalcSpecs"">Schema Type</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <select class=""form-control input-sm"" id=""ddlSchemaCalcSpecs"" ng-model=""schema.CalculationSpecificationID"" ng-options=""value.ID as value.Name for (key, value) in CalculationSpecifications"">
                                                                            </select>
                                                                        </div>
                                                                    </div>
                                                                </div>

                                                                <div class=""form-group"">
                                                                    <label for=""notificationSelect"">Notification Message</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <select class=""form-control input-sm"" id=""notificationSelect"" ng-model=""schema.NotificationId"" ng-options=""value.id as value.name for (key, value) in NotificationIds"">
                                                                            </select>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color: red;vertical-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaMessage.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                                <div class=""form-group"">
                                                                    <div class=""row"">
                                                                        <div class=""col-md-6"">
                                                                            <label for=""dateApplicableFrom"">Activation Applicable From</label>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-11"">
                                                                                    <div class=""dropdown"">
                                                                                        <a class=""dropdown-toggle"" id=""dateActivationApplicableFrom"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                            <div class=""input-group"">
                                                                                                <input type=""text"" class=""form-control"" data-ng-model=""schema.ActivationApplicableFrom""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                            </div>
                                                                                        </a>
                                                                                        <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                            <datetimepicker data-ng-model=""schema.ActivationApplicableFrom"" data-datetimepicker-config=""getDatetimePickerConfig('#dateActivationApplicableFrom')"" />
                                                                                        </ul>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                                                                        </div>
                                                                        <div class=""col-md-6"">
                                                                            <div class=""form-group"">
                                                                                <label for=""dateApplicableTo"">Activation Applicable To</label>
                                                                                <div class=""row"">
                                                                                    <div class=""col-md-11"">
                                                                                        <div class=""dropdown"">
                                                                                            <a class=""dropdown-toggle"" id=""dateActivationApplicableTo"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                                <div class=""input-group"">
                                                                                                    <input type=""text"" class=""form-control"" data-ng-model=""schema.ActivationApplicableTo""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                                </div>
                                                                                            </a>
                                                                                            <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                                <datetimepicker data-ng-model=""schema.ActivationApplicableTo"" data-datetimepicker-config=""getDatetimePickerConfig('#dateActivationApplicableTo')"" />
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
                                                                        <div class=""col-md-6"">
                                                                            <label for=""dateApplicableFrom"">Applicable From</label>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-11"">
                                                                                    <div class=""dropdown"">
                                                                                        <a class=""dropdown-toggle"" id=""dateApplicableFrom"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                            <div class=""input-group"">
                                                                                                <input type=""text"" class=""form-control"" data-ng-model=""schema.ApplicableFrom""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                            </div>
                                                                                        </a>
                                                                                        <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                            <datetimepicker data-ng-model=""schema.ApplicableFrom"" data-datetimepicker-config=""getDatetimePickerConfig('#dateApplicableFrom')"" />
                                                                                        </ul>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                                                                        </div>
                                                                        <div class=""col-md-6"">
                                                                            <div class=""form-group"">
                                                                                <label for=""dateApplicableTo"">Applicable To</label>
                                                                                <div class=""row"">
                                                                                    <div class=""col-md-11"">
                                                                                        <div class=""dropdown"">
                                                                                            <a class=""dropdown-toggle"" id=""dateApplicableTo"" role=""button"" data-toggle=""dropdown"" data-target=""#"" href=""#"">
                                                                                                <div class=""input-group"">
                                                                                                    <input type=""text"" class=""form-control"" data-ng-model=""schema.ApplicableTo""><span class=""input-group-addon""><i class=""glyphicon glyphicon-calendar""></i></span>
                                                                                                </div>
                                                                                            </a>
                                                                                            <ul class=""dropdown-menu"" role=""menu"" aria-labelledby=""dLabel"">
                                                                                                <datetimepicker data-ng-model=""schema.ApplicableTo"" data-datetimepicker-config=""getDatetimePickerConfig('#dateApplicableTo')"" />
                                                                                            </ul>
                                                                                        </div>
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
                                                                        <div class=""col-md-11"">
                                                                            <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtSForeignName-' + schema.ID }}"" placeholder=""Foreign Name"" ng-model=""schema.ForeignName"" name=""inputSchemaForeginName""
                                                                                   required>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color: red; vertical-align: -webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaForeginName.$error.required"">*</span>
                                                                        </div>
                                                                    </div>
                                                                </div>
                                                                <div class=""form-group"" ng-if=""schema.ID > 0"">
                                                                    <label for=""txtUpdateReason"">Update Reason</label>
                                                                    <div class=""row"">
                                                                        <div class=""col-md-11"">
                                                                            <textarea id=""txtUpdateReason"" placeholder=""enter the update reason"" class=""form-control input-sm"" rows=""3"" ng-model=""schema.UpdateReason""
                                                                                      name=""inputSchemaUpdateReason"" required></textarea>
                                                                        </div>
                                                                        <div class=""col-md-1"" style=""padding:0px"">
                                                                            <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""schemaForm{{schema.ID}}.inputSchemaUpdateReason.$error.required"">*</span>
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
                                                                <div class=""pull-right"">
                                                                    <button class=""btn btn-info"" data-toggle=""modal"" data-target=""#schemaHistoryModal"" ng-if=""cycle.ID>0 && schema.ID>0"" ng-click=""viewSchemaHistory(schema)"">
                                                                        View History
                                                                    </button>
                                                                    <button class=""btn btn-success"" ng-if=""cycle.ID>0 && schema.ID>0"" ng-disabled=""schemaForm{{schema.ID}}.$invalid"" ng-click=""saveSchema(schema,cycle)"">Save Schema</button>
                                                                </div>
                                                            </div>
                                                        </div>
                                                    </fieldset>
                                                    <br />
                                                    <fieldset>
                                                        <legend>
                                                            Elements and Rules
                                                            <button class=""btn btn-success btn-xs pull-right"" ng-click='addSchemaElement(schema)'><span class=""glyphicon glyphicon-plus"" aria-hidden=""true""></span> New Element</button>
                                                        </legend>

                                                        <div class=""col-md-5"" ng-if=""schema.CommissionElements.length==0"" style=""color: red"">
                                                            <label class='control-label'>
                                                                You must create at least one element to add new cycle.
                                                            </label>
                                                        </div>
                                                        <div class=""panel-group"" id=""accordionElements-{{schema.ID}}"" role=""tablist"" aria-multiselectable=""true"">
                                                            <div class=""panel panel-success"" ng-repeat=""element in schema.CommissionElements"">
                                                                <div class=""panel-heading"" role=""tab"" id=""heading-element-{{element.ID}}"" data-toggle=""collapse"" data-parent=""#accordionElements-{{schema.ID}}"" data-target=""#collapse-element-{{element.ID}}"" aria-
                                                                     expanded=""true"" aria-controls=""collapse-element-{{element.ID}}"">
                                                                    <h4 class=""panel-title"" ng-if=""!element.Name"">
                                                                        New Element
                                                                    </h4>
                                                                    <h4 class=""panel-title"" ng-if=""element.Name"">
                                                                        {{element.Name}}
                                                                        <span class=""glyphicon glyphicon-option-horizontal pull-right""></span>
                                                                    </h4>
                                                                </div>
                                                                <div id=""collapse-element-{{element.ID}}"" ng-class=""{'panel-collapse collapse in':{{element.ID}}==0}"" class=""panel-collapse collapse"" role=""tabpanel"" aria-labelledby=""heading-{{element.ID}}"">
                                                                    <div class=""form-group"" ng-form isolate-form name=""elementForm{{element.ID}}"">
                                                                        <div class=""panel-body"" cg-busy=""addEditElementPromise"">
                                                                            <div class=""row"">
                                                                                <div class=""col-md-6"">
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEName"">Name</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtEName-' + element.ID }}"" placeholder=""Name"" ng-model=""element.Name"" name=""inputElementName"" required>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.ID}}.inputElementName.$error.required"">*</span>
                                                                                            </div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEOrdinal"">Sequence</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input class=""form-control"" type=""number"" id=""txtEOrdinal"" value=""0"" ng-model=""element.Ordinal"" name=""inputOrdinal"" min=""0"">
                                                                                            </div>
                                                                                            <div class=""col-md-1""></div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.IsEssential"" />
                                                                                            Mandatory commission element
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""checkbox"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" ng-model=""element.IsHidden"" />
                                                                                            Hide from reports
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""form-group"">
                                                                                        <button ng-click=""defineElementRules(cycle, schema, element)"" class=""btn btn-success"" data-toggle=""modal"" data-target=""#modalRuleBuilder"" data-backdrop=""static"" data-keyboard=""false"">
                                                                                            Define Rules
                                                                                        </button>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-if=""element.ID > 0"">
                                                                                        <label for=""txtElementUpdateReason"">Update Reason</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <textarea id=""txtElementUpdateReason"" placeholder=""enter the update reason"" class=""form-control input-sm"" rows=""3"" ng-model=""element.UpdateReason""
                                                                                                          name=""inputElementUpdateReason"" required></textarea>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.ID}}.inputElementUpdateReason.$error.required"">*</span>
                                                                                            </div>
                                                                                        </div>
                                                                                    </div>
                                                                                </div>
                                                                                <div class=""col-md-6"">
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEForeignName"">Name (Other Language)</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input type=""text"" class=""form-control input-sm"" ng-attr-id=""{{ 'txtEForeignName-' + element.ID }}"" placeholder=""Foreign Name"" ng-model=""element.ForeignName""
                                                                                                       name=""inputElementForeginName"" required>
                                                                                            </div>
                                                                                            <div class=""col-md-1"" style=""padding:0px"">
                                                                                                <span class=""error"" style=""color: red;vertical-align:-webkit-baseline-middle"" ng-show=""elementForm{{element.ID}}.inputElementForeginName.$error.required"">*</span>
                                                                                            </div>
                                                                                        </div>
                                                                                    </div>
                                                                                    <div class=""form-group"">
                                                                                        <label for=""txtEWeight"">Value (");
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
                                                                                        <label for=""txtMaxWeight"">Max Weight (");
            Write(Currency);
            WriteLiteral(@")</label>
                                                                                        <div class=""row"">
                                                                                            <div class=""col-md-11"">
                                                                                                <input class=""form-control"" type=""text"" id=""txtMaxWeight""");
            BeginWriteAttribute("value", " value=\"", 57578, "\"", 57586, 0);
            EndWriteAttribute();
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
                                                                                    </div>
                                                                                    <div class=""checkbox"" ng-show=""ShowElementNotificationOptions"">
                                                                                        <label>
                                                                                            <input type=""checkbox"" checked ng-model=""element.EnableNotifications"" />
                                                                                            Enable instant notifications
                                                                                        </label>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-show=""ShowElementNotificationOptions"">
                                                                                        <label for=""ddlENotificationType"">Notification Type</label>
                                                                                        <select class=""form-control input-sm"" id=""ddlENotificationType"" ng-model=""element.NotificationEventId"" ng-disabled=""!element.EnableNotifications"" ng-options=""value.id as value.name for (key, value) in NotificationEventList"">
                                                                                        </select>
                                                                                    </div>
                                                                                    <div class=""form-group"" ng-show=""ShowElementNotificationOptions"">
                                                                                        <label for=""txtEMessage"">Notification Message</label>
                                                                                        <textarea id=""txtEMessage"" class=""form-control input-sm"" rows=""3"" ng-model=""element.NotificationMessage[0].MessageText""
                                                                                                  name=""inputElementNotificationMessage"" ng-disabled=""!element.EnableNotifications""></textarea>
                                                                                    </div>
                                                                                </div>
                                                                            </div>
                                                                            <div class=""row"">
                                                                                <div class=""col-md-12"">
                                                                                    <div class=""pull-right"">
                                                                                        <button class=""btn btn-danger"" ng-if=""element.ID == 0"" ng-click=""CancelSchemaElements(schema)""><span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span> Cancel</button>
                                                                                        <button class=""btn btn-success"" data-toggle=""modal"" ng-if=""(cycle.ID>0)&&(schema.ID>0)"" ng-click=""saveElement(element, schema, cycle)"" ng-disabled=""elementForm{{element.ID}}.$invalid"">
                                                                                            Save Element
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
                                                    <div class=""pull-right"">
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
                                <div class=""col-md-4"">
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
                                <th>To</th>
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
                        </tbody>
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
                                </div>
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
                        <div class=""col-md-6"">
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
                            </div>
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
                                    </button>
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
                <div class=""modal-header"">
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
                            <tr>
                                <td><b>Last Updated On</b></td>
                                <td>{{SelectedSchema.LastUpdateDate | jsonDate}}</td>
                            </tr>
                        </tbody>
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
                                    <td ng-repeat=""change in entry.Changes""><b><pre>{{change}}</pre></b></td>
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
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "23b148bafaaaad1c4ebc10424fa1ea7dd3ed3ad30d19dfa56d7ec26896d296cb70124", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral(@"


    <!-- Schema Dealers  Modal -->
</div>

");
            DefineSection("scripts", async() => {
                WriteLiteral(@"
    <script type=""text/javascript"">
        // var arrTest = null;
        (function () {
            app.controller(""MainCtrl"", ['$scope', '$http', '$filter', '$timeout', function ($scope, $http, $filter, $timeout) {
                console.log($http);
                $scope.schemaIdToRemoveOrAdd = 0;

                $scope.BrandList = ");
                Write(Html.Raw(ViewBag.Brand));
                WriteLiteral(@";

                //$scope.RequesterClassesList = ");
                Write(Html.Raw(ViewBag.RequesterClassesList));
                WriteLiteral(@";

                //$scope.CrossSelling = ");
                Write(Html.Raw(ViewBag.RequesterClassesList));
                WriteLiteral(@";

                $scope.CommissionMerited = ");
                Write(Html.Raw(ViewBag.CommissionTarget));
                WriteLiteral(@";
                $scope.CommissionCycleMerited = ");
                Write(Html.Raw(ViewBag.CommissionCycleTarget));
                WriteLiteral(@";

                $scope.NotificationIds = ");
                Write(Html.Raw(ViewBag.NotificationIds));
                WriteLiteral(@";

                //commented by alex $scope.ProductTypeList = ");
                Write(Html.Raw(ViewBag.ProductTypes));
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
                    buttonClasses: ""form-control input-sm""
                };

                $scope.selected_products_customTexts = { buttonDefaultText: 'Select Products' };

                $scope.NotificationEventList = ");
                Write(Html.Raw(ViewBag.NotificationEvents));
                WriteLiteral(@";

                $scope.FrequencyesList = ");
                Write(Html.Raw(ViewBag.FrequencyEnum));
                WriteLiteral(@";

                $scope.CycleTypesList = ");
                Write(Html.Raw(ViewBag.CycleTypes));
                WriteLiteral(@";
                //$scope.ChannelTypesList = ");
                Write(Html.Raw(ViewBag.ChannelType));
                WriteLiteral(@";

                $scope.CalculationSpecifications = ");
                Write(Html.Raw(ViewBag.CalculationSpecifications));
                WriteLiteral(@";


                $scope.selected_channels_customTexts = { buttonDefaultText: 'Channels' };


                $scope.SelectedSchema = null;

                $scope.SelectedElement = null;

                $scope.Cycles = [];


                $scope.ShowElementNotificationOptions = false;

                var ServerUrls = {
                    GetAllCycles: """);
                Write(Url.Action("GetAllCycles"));
                WriteLiteral(@""",
                    GetCycleSchemas: """);
                Write(Url.Action("GetCycleSchemas"));
                WriteLiteral(@""",
                    UpdateSchema: """);
                Write(Url.Action("UpdateSchema"));
                WriteLiteral(@""",
                    AddSchema: """);
                Write(Url.Action("AddSchema"));
                WriteLiteral(@""",
                    AddElement: """);
                Write(Url.Action("AddElement"));
                WriteLiteral(@""",
                    UpdateElement: """);
                Write(Url.Action("UpdateElement"));
                WriteLiteral(@""",
                    GetDealerSuspensionList: """);
                Write(Url.Action("GetDealerSuspensionList"));
                WriteLiteral(@""",
                    AddDealerCode: """);
                Write(Url.Action("AddDealerCode"));
                WriteLiteral(@""",
                    AddSuspensionList: """);
                Write(Url.Action("AddSuspensionList"));
                WriteLiteral(@""",
                    DeleteSuspendedDealers: """);
                Write(Url.Action("DeleteSuspendedDealers"));
                WriteLiteral(@""",
                    AddCycle: """);
                Write(Url.Action("AddCycle"));
                WriteLiteral(@""",
                    UpdateCycle: """);
                Write(Url.Action("UpdateCycle"));
                WriteLiteral(@""",
                    GetLookups: """);
                Write(Url.Action("GetLookups", "RuleBuilder"));
                WriteLiteral(@""",
                    GetHierarchyTypes: """);
                Write(Url.Action("GetHierarchyTypes"));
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
                    }).prop('selected', true);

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
                            $scope.Cycles.forEach(function (cycle){
                                $http.post(ServerUrls.GetHierarchyTypes + '?salesType=' + encodeURIComponent(cycle.ChannelMemberSalesType))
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

                                    var d = new Date(element.ActivationApplicableFrom);
                                    element.ActivationApplicableFrom = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                if (element.ActivationApplicableTo != null) {
                                    var d = new Date(element.ActivationApplicableTo);
                                    element.ActivationApplicableTo = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
                                }

                                //if(element.PhysicalFormApplicableFrom != null){
                                //    var d = new Date(element.PhysicalFormApplicableFrom);
                                //    element.PhysicalFormApplicableFrom = d.getDate().toString().padStart(2, '0') + '/' + (d.getMonth() + 1).toString().padStart(2, '0')  + '/' + d.getFullYear();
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
                                    element.ApplicableTo = (d.getMonth() + 1).toString().padStart(2, '0') + '/' + d.getDate().toString().padStart(2, '0') + '/' + d.getFullYear();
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
                    //    $scope.selected_products = schema.Products;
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
                    //console.log(schemaObj.Products);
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
                        if (schemaObj.ID > 0) {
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
                            if (schemaObj.CommissionElements.length > 0) {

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
                            else {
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
                            if ((elementObj.NotificationMessage[0].MessageText).trim() == """") {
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

                            $scope.addEditElementPromise = $http.post(ServerUrls.UpdateElement, data, config)
                                .then(function (response) {
                                    globalHelpers.showMessage(response.data.Message);
                                    if (response.data.IsSuccess) {
                                        $scope.getCycleSchemas(cycle);
                                    }
                                });
                        }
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
                        var data = $.param({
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

                    if (oSuspension.StartDate >= oSuspension.EndDate) {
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
                                    'Content-Type': 'application/x-www-form-urlencoded;charset=utf-8;'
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
                                            SchemaId: 0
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

                        var config = {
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
                            Lateness: 0,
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
                                {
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

                    if (schema.CommissionElements.length == 0 || ((schema.CommissionElements[0].Rules).trim() != '') && (schema.CommissionElements[0].Name).trim() != '') {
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
                            Rules: """",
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

                $scope.saveCycle = function (cycle) {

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

                                if ((elementObj.NotificationMessage[0] == undefined && elementObj.EnableNotifications == true) || ((elementObj.NotificationMessage[0].MessageText).trim() == """" && elementObj.EnableNotifications == true)) {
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
                                });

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
                            .then(function (response) {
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
                    $scope.getMaxChangeIndex();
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

                $scope.RuleBuilderLookups = null;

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
                            } else {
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

                            if ($scope.RuleBuilderLookups.BillList != null) {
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
                                $scope.RuleBuilderLookups.AutocompleteRechargeList = [];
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
                        if (element.RuleBuilderData != null && element.RuleBuilderData.length > 0) {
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

                $scope.CancelCycleSchema = function (Cycle) {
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
            }
            );
        }
        #pragma warning restore 1998

        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        #nullable disable
    }
}
#pragma warning restore 1591

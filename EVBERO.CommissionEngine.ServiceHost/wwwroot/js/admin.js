// The admin pages' shared script: the AngularJS module "app" that the pages' controllers register
// on, and the small helpers (globalHelpers, globalResources) their scripts call.
var app = angular.module("adminApp", ["cgBusy", "ui.bootstrap.datetimepicker"]);

var globalResources = {
    SavedSuccessfully: "Saved successfully.",
    ErrorOccured: "An error occurred.",
    // model formats of the page's date and time pickers (moment formats); the cycle's execution time
    // is read by the admin API as "hh:mm tt"
    formats: { NGDatePicker: "YYYY-MM-DD", NGTimePicker: "hh:mm A" }
};

var globalHelpers = {
    showMessage: function (message) {
        if (message) { window.alert(message); }
    },
    showError: function (message) {
        window.alert(message || globalResources.ErrorOccured);
    }
};

// "| jsonDate" of the admin page: a date of the API's JSON (ISO text, or the older "/Date(ms)/" form) as local date and time.
app.filter("jsonDate", function () {
    return function (value) {
        if (!value) { return ""; }
        var ms = /\/Date\((-?\d+)/.exec(value);
        var date = moment(ms ? parseInt(ms[1], 10) : value);
        return date.isValid() ? date.format("YYYY-MM-DD HH:mm") : value;
    };
});

// "isolate-form" of the admin page's nested forms (cycle, schema, element): the form is taken out of its parent form,
// so a schema or element left invalid does not disable the Save of the cycle or schema around it.
app.directive("isolateForm", function () {
    return {
        restrict: "A",
        require: "?form",
        link: function (scope, element, attrs, form) {
            var parent = element.parent().controller("form");
            if (form && parent) { parent.$removeControl(form); }
        }
    };
});

// The rule builder of the admin page (Shared/_RuleBuilder, inside MainCtrl): the selected element's rules
// as conditions and actions, with the fields and operations of RuleBuilder/GetLookups; "Generate" turns
// them into a rule set through RuleBuilder/GenerateResult and keeps it in the element's rules.
app.controller("RuleBuilderCtrl", ["$scope", "$http", function ($scope, $http) {
    var form = { headers: { "Content-Type": "application/x-www-form-urlencoded; charset=UTF-8" } };
    $scope.rb = { rules: [], lookups: null, error: null };

    $scope.$watch("SelectedElement", function (element) {
        if (!element || !$scope.SelectedSchema) { return; }
        var rules = element.ruleBuilderData ? JSON.parse(element.ruleBuilderData) : null;
        $scope.rb.rules = angular.isArray(rules) && rules.length && rules[0].Conditions ? rules : [{ Name: "Rule", IsActive: true, IsHaltable: true, Conditions: [], ThenActions: [] }];
        $scope.rb.error = null;
        $scope.rq = { rules: [{ Name: "Rule", Conditions: [], ThenActions: [] }], error: null };
        $http.post("/RuleBuilder/GetLookups", $.param({ CalculationSpecificationID: $scope.SelectedSchema.calculationSpecificationID }), form)
            .then(function (response) { $scope.rb.lookups = response.data; });
    });

    $scope.addCondition = function (rule) {
        rule.Conditions.push({ PrefixLogic: rule.Conditions.length ? 1 : 0, FirstOperandProperty: null, Operation: 0, ExplicitValue: "", PriorityLevel: 0 });
    };
    $scope.addAction = function (rule) {
        rule.ThenActions.push({ AssignedProperty: null, ExplicitValue: "" });
    };
    $scope.remove = function (list, index) { list.splice(index, 1); };

    // The rule queries: conditions and actions over the schema's fields (SelectedElementFields, from the admin API's
    // GetCommissionRuleBuilders), turned into the element's SQL queries by the admin API's GenerateResultRules.
    $scope.addQueryCondition = function (rule) {
        rule.Conditions.push({ PrefixLogic: rule.Conditions.length ? "AND" : "", FirstOperandProperty: null, Operation: null, ExplicitValue: "", PriorityLevel: 0 });
    };
    $scope.addQueryAction = function (rule) {
        rule.ThenActions.push({ AssignedProperty: null, ExplicitValue: "" });
    };
    $scope.generateRuleQueries = function () {
        var data = { rules: JSON.parse(angular.toJson($scope.rq.rules)), schema: String($scope.SelectedSchema.calculationSpecificationID) };
        return $http.post($scope.ServerUrls.GenerateResult, data, apiConfigs).then(function (response) {
            if (response.data && response.data.isSuccess && response.data.rulesQueries.length) {
                $scope.SelectedElement.rulesQueries = angular.toJson(response.data.rulesQueries);
                $scope.rq.error = null;
            } else {
                $scope.rq.error = (response.data && response.data.message) || globalResources.ErrorOccured;
            }
        });
    };

    $scope.generateRuleSet = function () {
        var data = { Rules: JSON.parse(angular.toJson($scope.rb.rules)), schema: { CalculationSpecificationID: $scope.SelectedSchema.calculationSpecificationID } };
        return $http.post("/RuleBuilder/GenerateResult", $.param(data), form).then(function (response) {
            if (response.data && response.data.isSuccess) {
                $scope.SelectedElement.rules = response.data.resultData.ruleSetXml;
                $scope.SelectedElement.ruleBuilderData = angular.toJson($scope.rb.rules);
                $scope.rb.error = null;
            } else {
                $scope.rb.error = response.data ? response.data.message : globalResources.ErrorOccured;
            }
        });
    };
}]);

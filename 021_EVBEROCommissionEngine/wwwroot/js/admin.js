// The admin pages' shared script: the AngularJS module "app" that the pages' controllers register
// on, and the small helpers (globalHelpers, globalResources) their scripts call.
var app = angular.module("adminApp", ["cgBusy"]);

var globalResources = {
    SavedSuccessfully: "Saved successfully.",
    ErrorOccured: "An error occurred."
};

var globalHelpers = {
    showMessage: function (message) {
        if (message) { window.alert(message); }
    },
    showError: function (message) {
        window.alert(message || globalResources.ErrorOccured);
    }
};

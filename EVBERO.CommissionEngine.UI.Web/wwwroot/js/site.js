// Site script of the dealer commission portal: the helpers the pages call (layout loads it after jQuery,
// jQuery UI and jqGrid). __RootName (the site's path base) is set by the layout.

// Posts data as JSON to a portal action and hands the answer to callback; a failed call shows its text.
function CallAction(url, data, callback) {
    if (url.charAt(0) != '/') url = '/' + url;
    return $.ajax({
        url: __RootName + url,
        type: 'POST',
        contentType: 'application/json; charset=utf-8',
        data: JSON.stringify(data || {}),
        success: function (r) { if (callback) callback(r); },
        error: function (xhr) { ShowMessage(xhr.responseText || ('The request failed (' + xhr.status + ').')); }
    });
}

// Opens the page at url in a modal dialog; onClose runs when it closes.
function ShowDialog(url, width, height, onClose) {
    var dialog = $('<div class="PortalDialog"></div>').appendTo('body');
    dialog.load(__RootName + url, function () {
        dialog.dialog({
            modal: true, width: width, height: height,
            close: function () { dialog.remove(); if (onClose) onClose(); }
        });
    });
}

// Closes the last opened dialog.
function CloseDialog() {
    var dialog = $('.PortalDialog:last');
    if (dialog.length && dialog.hasClass('ui-dialog-content')) dialog.dialog('close');
}

function ShowMessage(message) {
    $('<div class="PortalMessage"></div>').text(message).appendTo('body').dialog({
        modal: true, title: 'Message',
        buttons: { OK: function () { $(this).dialog('close'); } },
        close: function () { $(this).remove(); }
    });
}

// Asks a yes/no question; callback gets true or false.
function ShowConfirm(message, callback) {
    var answer = false;
    $('<div class="PortalMessage"></div>').text(message).appendTo('body').dialog({
        modal: true, title: 'Confirm',
        buttons: {
            Yes: function () { answer = true; $(this).dialog('close'); },
            No: function () { $(this).dialog('close'); }
        },
        close: function () { $(this).remove(); if (callback) callback(answer); }
    });
}

function pad2(n) { return (n < 10 ? '0' : '') + n; }

// A date of the server (ISO text or /Date(ms)/) as dd/MM/yyyy HH:mm; anything else as it is.
function parseServerDate(value) {
    if (value == null || value === '') return '';
    var ms = /\/Date\((-?\d+)/.exec(value);
    var d = ms ? new Date(parseInt(ms[1], 10)) : new Date(value);
    if (isNaN(d.getTime())) return value;
    return pad2(d.getDate()) + '/' + pad2(d.getMonth() + 1) + '/' + d.getFullYear() + ' ' + pad2(d.getHours()) + ':' + pad2(d.getMinutes());
}

// The named fields of a form as an object.
$.fn.serializeObject = function () {
    var obj = {};
    $.each(this.serializeArray(), function () { obj[this.name] = this.value; });
    return obj;
};

// Shows rows in a local jqGrid whose columns are the rows' own fields (dates read with parseServerDate).
function ShowGrid(table, pager, rows, options) {
    rows = rows || [];
    var names = [];
    if (rows.length > 0) {
        for (var key in rows[0]) {
            if (rows[0][key] === null || typeof rows[0][key] !== 'object') names.push(key);
        }
    }
    var data = $.map(rows, function (r) {
        var row = $.extend({}, r);
        $.each(names, function (i, n) { if (typeof row[n] === 'string' && /^\d{4}-\d\d-\d\dT/.test(row[n])) row[n] = parseServerDate(row[n]); });
        return row;
    });
    $(table).jqGrid('GridUnload');
    $(table).jqGrid($.extend({
        datatype: 'local', data: data, colNames: names.length ? names : ['-'],
        colModel: names.length ? $.map(names, function (n) { return { name: n }; }) : [{ name: '-' }],
        height: 'auto', autowidth: true, viewrecords: true, pager: pager, rowNum: 20, rowList: [20, 50, 100]
    }, options || {}));
}

// Fetches the exported workbook that the last export call stored in the session.
function DownloadExport(controller) {
    window.location.href = __RootName + '/' + controller + '/Download';
}

$(function () {
    $('.FirstUL').show();
    $('.DatePicker').datepicker({ dateFormat: 'dd/mm/yy' });
});

// Client script of the C1NavigationList control.
Type.registerNamespace('C1.Web.iPhone.C1NavigationList');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1NavigationList.C1NavigationList', {
    // the callback sends the state, the separator, then the command (see the server's
    // ProcessCallbackResult)
    getCallbackValueForServer: function () {
        return Sys.Serialization.JavaScriptSerializer.serialize(this.get_state()) + '*!||!|-||*' + (this._command || '');
    },
    onAjaxRequestComplete: function (value) {
        var i = value.indexOf('*!||!|-||*');
        var field = this.get_stateField();
        if (i >= 0 && field) field.value = value.substring(0, i);
    },
    onAjaxRequestError: function (requestId, message) {
        Sys.Debug.trace('C1NavigationList callback ' + requestId + ': ' + message);
    },
    // notes a click on the item at a path (r_0_1 ...) and posts it back
    clickItem: function (path) {
        this.raiseServerEvent('item:Click:' + path, true);
    }
});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

// Client script of the C1NavigationList control.
Type.registerNamespace('C1.Web.iPhone.C1NavigationList');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1NavigationList.C1NavigationList', {
    // a click on an item (the element whose class holds C1Path_<path>) is sent to the server
    // when the list or the item asks for it (PostBackOnClick); typing into an input is not a click
    initialize: function () {
        C1.Web.iPhone.C1NavigationList.C1NavigationList.callBaseMethod(this, 'initialize');
        this.addClick(this.get_element(), function (e) {
            var item = e.target;
            if (item.tagName === 'INPUT') return;
            while (item && item !== this.get_element() && !/(^|\s)C1Path_/.test(item.className)) item = item.parentNode;
            var m = item && /(^|\s)C1Path_(\S+)/.exec(item.className);
            if (m && (this.getProperty('PostBackOnClick') || this.itemPostsBack(m[2]))) this.clickItem(m[2]);
        });
    },
    // the item's own PostBackOnClick, from the items' state fields (<id>_<path>_children_state)
    itemPostsBack: function (path) {
        var fields = this.get_element().getElementsByTagName('input');
        for (var i = 0; i < fields.length; i++) {
            if (!/_children_state$/.test(fields[i].id) || !fields[i].value) continue;
            var items = Sys.Serialization.JavaScriptSerializer.deserialize(fields[i].value).Items || [];
            for (var j = 0; j < items.length; j++) {
                if (items[j].Path === path) return !!items[j].PostBackOnClick;
            }
        }
        return false;
    },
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
    // notes a click on the item at a path (r_0_1 ...) as the server reads it
    // (item:<path>[|id]:<event>) and posts it back
    clickItem: function (path) {
        this.raiseServerEvent('item:' + path + ':Click', true);
    }
});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

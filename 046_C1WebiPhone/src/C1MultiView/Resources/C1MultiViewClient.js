// Client script of the C1MultiView control.
Type.registerNamespace('C1.Web.iPhone.C1MultiView');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1MultiView.C1MultiView', {
    // shows a view and posts SelectedIndexChanged:<index> back
    set_selectedIndex: function (index) {
        this.raiseServerEvent('SelectedIndexChanged:' + index, true);
    }
});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

// Client script of the C1TabBarController control.
Type.registerNamespace('C1.Web.iPhone.C1TabBarController');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1TabBarController.C1TabBarController', {
    // selects a tab and posts SelectedIndexChanged:<index> back
    set_selectedIndex: function (index) {
        this.raiseServerEvent('SelectedIndexChanged:' + index, true);
    }
});
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1TabBarController.C1TabBarItem', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

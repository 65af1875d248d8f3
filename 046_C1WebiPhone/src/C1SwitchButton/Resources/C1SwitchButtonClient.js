// Client script of the C1SwitchButton control.
Type.registerNamespace('C1.Web.iPhone.C1SwitchButton');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1SwitchButton.C1SwitchButton', {
    initialize: function () {
        C1.Web.iPhone.C1SwitchButton.C1SwitchButton.callBaseMethod(this, 'initialize');
        this.addClick(this.get_element(), this._onClick);
    },
    // toggles Checked and posts CheckedChanged back when AutoPostBack is set
    _onClick: function () {
        var element = this.get_element();
        var checked = !this.getProperty('Checked');
        this.setProperty('Checked', checked);
        Sys.UI.DomElement.toggleCssClass(element, 'C1Checked');
        this.raiseServerEvent('CheckedChanged', !!this.getProperty('AutoPostBack'));
    }
});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

// Client script of the C1Button control.
Type.registerNamespace('C1.Web.iPhone.C1Button');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1Button.C1Button', {
    initialize: function () {
        C1.Web.iPhone.C1Button.C1Button.callBaseMethod(this, 'initialize');
        this.addClick(this.get_element(), this._onClick);
    },
    // runs OnClientClick, then follows NavigateUrl or posts the Click back
    _onClick: function () {
        var element = this.get_element();
        if (Sys.UI.DomElement.containsCssClass(element, 'C1Disabled')) return;
        if (!this.callClientHandler('OnClientClick', [])) return;
        var url = this.getProperty('NavigateUrl');
        if (url) { window.location.href = url; return; }
        if (this.getProperty('AutoPostBack')) this.raiseServerEvent('Click', true);
    }
});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

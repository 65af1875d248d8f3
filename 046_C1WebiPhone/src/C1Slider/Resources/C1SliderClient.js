// Client script of the C1Slider control.
Type.registerNamespace('C1.Web.iPhone.C1Slider');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1Slider.C1Slider', {
    // sets the value and posts ValueChanged back
    set_value: function (value) {
        this.setProperty('Value', value);
        this.raiseServerEvent('ValueChanged', true);
    }
});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

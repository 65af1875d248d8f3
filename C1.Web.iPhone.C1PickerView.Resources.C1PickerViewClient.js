// Client script of the C1PickerView control.
Type.registerNamespace('C1.Web.iPhone.C1PickerView');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1PickerView.C1PickerView', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

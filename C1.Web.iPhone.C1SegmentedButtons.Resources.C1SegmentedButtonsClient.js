// Client script of the SegmentedButtons control.
Type.registerNamespace('C1.Web.iPhone.C1SegmentedButtons');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons', {});
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

// Client script of the C1LaunchPad control.
Type.registerNamespace('C1.Web.iPhone.C1LaunchPad');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1LaunchPad.C1LaunchPad', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

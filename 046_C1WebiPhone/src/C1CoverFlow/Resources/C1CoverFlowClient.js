// Client script of the C1CoverFlow control.
Type.registerNamespace('C1.Web.iPhone.C1CoverFlow');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1CoverFlow.C1CoverFlow', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

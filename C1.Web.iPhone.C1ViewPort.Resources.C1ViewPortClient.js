// Client script of the C1ViewPort control.
Type.registerNamespace('C1.Web.iPhone.C1ViewPort');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1ViewPort.C1ViewPort', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

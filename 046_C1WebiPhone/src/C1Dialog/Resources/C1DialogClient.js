// Client script of the C1Dialog control.
Type.registerNamespace('C1.Web.iPhone.C1Dialog');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1Dialog.C1Dialog', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

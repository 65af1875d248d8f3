// Client script of the C1ViewScroller control.
Type.registerNamespace('C1.Web.iPhone.C1ViewScroller');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1ViewScroller.C1ViewScroller', {});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();

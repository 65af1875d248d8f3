/*
 * Reuses HandleMenu's event handling, registered as the tracker for C1ContextMenu.
 */
using FennoRa;
using Microsoft.WebAnalytics.Contracts;

namespace FennoRa.Analytics
{
    [Tracker(typeof(FennoRa.C1ContextMenu))]
    public class HandleContextMenu : HandleMenu
    {
    }
}

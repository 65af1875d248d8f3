/*
 * A ListBoxItem container for one C1CalendarItem month. GetParentPanel finds the panel that hosts
 * it, and C1CalendarPresenter.Update uses that panel to choose a layout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FennoRa.Schedule;

namespace FennoRa.Schedule
{
    public class MonthSlotPresenter : ListBoxItem
    {
        /// <summary>
        /// The panel kinds accepted when the calendar uses a non-default panel. They match the
        /// branches in C1CalendarPresenter.Update.
        /// </summary>
        static List<Type> _parentPanelTypes;

        static MonthSlotPresenter()
        {
            _parentPanelTypes = new List<Type>();
            _parentPanelTypes.Add(typeof(C1UniformGrid));
            _parentPanelTypes.Add(typeof(Grid));
            _parentPanelTypes.Add(typeof(StackPanel));
            _parentPanelTypes.Add(typeof(VirtualizingStackPanel));
        }

        public MonthSlotPresenter()
        {
        }

        public C1CalendarItem CalendarItem
        {
            get { return Content as C1CalendarItem; }
        }

        internal Panel GetParentPanel()
        {
            // Returns null when the content is not a C1CalendarItem or has no calendar.
            if (CalendarItem == null)
                return null;
            C1Calendar calendar = CalendarItem.C1Calendar;
            if (calendar == null)
                return null;
            // With the default panel, only a C1UniformGrid parent is accepted.
            if (calendar.IsDefaultPanel)
                return VTreeHelper.GetParentOfType(this, typeof(C1UniformGrid), calendar) as Panel;
            return VTreeHelper.GetFirstParent(this, _parentPanelTypes, calendar) as Panel;
        }
    }
}

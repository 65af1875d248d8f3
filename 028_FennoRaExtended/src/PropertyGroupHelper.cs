/*
 * Decides which PropertyAttributes from several selected objects share one PropertyGroup and so
 * one editor. CreateGroupsbyProperties keeps only groups holding an attribute from every selected
 * object.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using System.Reflection;
using System.Linq;

namespace FennoRa.Extended
{
    internal static class  PropertyGroupHelper
    {
        internal static bool IsBelongtoGroup(this PropertyAttribute prop, PropertyGroup group)
        {
            bool belongs = !group.Properties.Contains(prop);
            // An attribute joins only when name, display name, property type, category,
            // browsability and format all match the group.
            belongs = (group.MemberName == prop.MemberName) &&
             (group.DisplayName == prop.DisplayName) &&
             (group.PropertyInfoType == prop.PropertyInfo.PropertyType) &&
             (group.Category == prop.Category) &&
            (group.Browsable == prop.Browsable) &&
             (group.Format == prop.Format);
            // A NaN limit means none, so such an attribute matches whatever limit the group has.
            if (!double.IsNaN(prop.MaximumValue))
            {
                belongs = belongs && (group.MaximumValue == prop.MaximumValue);
            }
            if (!double.IsNaN(prop.MinimumValue))
            {
                belongs = belongs && (group.MinimumValue == prop.MinimumValue);
            }
            // A group holds at most one attribute per selected object.
            belongs = belongs && (group.Properties.FirstOrDefault(x => x.SelectedObject == prop.SelectedObject) == null);
            return belongs;
        }
        internal static PropertyGroup InitGroupbyPropertyAttribute(PropertyGroup group, PropertyAttribute pa)
        {
            if (group == null)
            {
                group = new PropertyGroup(pa);
            }
            else
            {
                // An attribute that does not belong is dropped, and the unchanged group is
                // returned.
                if (pa.IsBelongtoGroup(group))
                {
                    group.Properties.Add(pa);
                }
            }
            return group;
        }
     
        internal static PropertyGroup[] CreateGroupsbyProperties(IEnumerable<PropertyAttribute> listprop, int objCount)
        {
            var list = new List<PropertyGroup>();
            foreach (var prop in listprop)
            {
                var group = list.FirstOrDefault(x => prop.IsBelongtoGroup(x));
                if (group != null)
                    group.Properties.Add(prop);
                else
                {
                    group = new PropertyGroup(prop);
                    list.Add(group);
                }
            }

            // With objCount 3, a property found on only two objects is removed, so only properties
            // common to all selected objects remain.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].Properties.Count < objCount)
                    list.RemoveAt(i);
            }
            return list.ToArray();
        }

    }
}

/*
 * Converts a docking layout tree of groups, tab controls and tab items to an XML element tree and
 * back, and keeps a flat list that pairs each object with its element. Save walks the control's
 * items recursively and writes chosen dependency properties as attributes through AttributeWriter.
 * Load walks the child elements, creates new objects and sets the same properties through
 * AttributeReader, so the per-type Attributes lists drive both directions. SavePreserve adds Name,
 * Header and floating-window location attributes, which Load with preserveTabItems uses to move
 * existing tab items into the new layout and then prune emptied containers. Load sets a static
 * dock-control field that LoadItems reads, so LoadItems depends on Load having run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.Globalization;
using System.Diagnostics;

namespace FennoRa.Docking
{
    /// <summary>
    /// Represents a generic set of layout and docking settings which can be written and read from XML.
    /// </summary>
    public class C1DockSettings
    {

        /// <summary>
        /// Visitor over one object and its element, with the subclass choosing the direction. Both
        /// elem and obj must be set before Declare is called; the Attributes callers do this with
        /// object initializers.
        /// </summary>
        private abstract class AttributeDeclarer<TObj> where TObj : DependencyObject
        {
            public XElement elem;
            public TObj obj;
            /// <summary>
            /// Turns a lambda such as x =&gt; x.DockWidth into the name "DockWidth" and the static
            /// type double, so subclasses get both without string literals.
            /// </summary>
            public void Declare<TProp>(Expression<Func<TObj, TProp>> expr)
            {
                var prop = GetMemberName(expr);
                Declare(prop, typeof(TProp));
            }
            protected abstract void Declare(string propertyName, Type propertyType);
        }
        private class AttributeWriter<TObj> : AttributeDeclarer<TObj> where TObj : DependencyObject
        {
            protected override void Declare(string propertyName, Type propertyType)
            {
                // Finds the public static field named after the property plus "Property", for
                // example DockWidth to DockWidthProperty, with FlattenHierarchy also searching
                // base classes. If no such field exists, GetField returns null and GetValue
                // throws.
                DependencyProperty dependencyProperty = (DependencyProperty)typeof(TObj).GetField(propertyName + "Property", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null);
                // ReadLocalValue gives UnsetValue for properties never set locally, so defaults
                // and style or inherited values are not written and only explicitly set values
                // persist.
                object value = obj.ReadLocalValue(dependencyProperty);

                if (value != DependencyProperty.UnsetValue)
                {
                    string strValue;
                    // Numbers and booleans are formatted with the invariant culture, so 150.5 is
                    // written as "150.5" even under a comma-decimal culture, which matches the
                    // invariant parsing in AttributeReader. Enums are written as their names.
                    if (propertyType.IsEnum)
                        strValue = value.ToString();
                    else if (propertyType == typeof(int))
                        strValue = ((int)value).ToString(CultureInfo.InvariantCulture);
                    else if (propertyType == typeof(double))
                        strValue = ((double)value).ToString(CultureInfo.InvariantCulture);
                    else if (propertyType == typeof(bool))
                        strValue = ((bool)value).ToString(CultureInfo.InvariantCulture);
                    else
                        strValue = value.ToString();

                    // Each property name appears once per Attributes list, so an element never
                    // receives two attributes with the same name from this writer.
                    XAttribute attribute = new XAttribute(propertyName, strValue);
                    elem.Add(attribute);
                }
            }
        }

        private class AttributeReader<TObj> : AttributeDeclarer<TObj> where TObj : DependencyObject
        {
            protected override void Declare(string propertyName, Type propertyType)
            {
                // A missing attribute leaves the property untouched, which pairs with the writer
                // skipping unset values.
                XAttribute attribute = elem.Attribute(propertyName);
                if (attribute == null)
                    return;

                // The value is assigned through the CLR property wrapper found by reflection, so
                // the wrapper's setter logic runs.
                PropertyInfo pinfo = obj.GetType().GetProperty(propertyName);
                object value;
                // Enum names are parsed ignoring case. Any type other than enum, int, double or
                // bool returns without setting, so such attributes are written but never read
                // back.
                if (propertyType.IsEnum)
                    value = Enum.Parse(propertyType, attribute.Value, true);
                else if (propertyType == typeof(int))
                    value = int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                else if (propertyType == typeof(double))
                    value = double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                else if (propertyType == typeof(bool))
                    value = bool.Parse(attribute.Value);
                else
                    return;
                pinfo.SetValue(obj, value, null);
            }
        }

        /// <summary>
        /// Instances come only from Save and Load. Items wraps _items, so entries added later are
        /// visible through Items.
        /// </summary>
        private C1DockSettings()
        {
            Items = new ReadOnlyCollection<DockSettingsItem>(_items);
        }

        private const string XElementName_DockControl = "dockControl";
        private const string XElementName_DockGroup = "dockGroup";
        private const string XElementName_DockTabControl = "dockTabControl";
        private const string XElementName_DockTabItem = "dockTabItem";

        /// <summary>
        /// The first entry is always the dock control paired with Root. Each container is added
        /// after its descendants because recursion runs before the add. LoadItems relies on index 0
        /// holding the dock control.
        /// </summary>
        private readonly List<DockSettingsItem> _items = new List<DockSettingsItem>();

        /// <summary>
        /// The list of items in the settings.
        /// </summary>
        public ReadOnlyCollection<DockSettingsItem> Items { get; private set; }

        /// <summary>
        /// The root element of the XML settings tree.
        /// </summary>
        public XElement Root { get; private set; }

        internal static C1DockSettings Save(C1DockControl dockControl)
        {
            // object -> xml element mapping
            C1DockSettings settings = new C1DockSettings();
            // The root element pairs with the dock control itself, while its children come from
            // SaveItems.
            settings.Root = new XElement(XElementName_DockControl);
            settings._items.Add(new DockSettingsItem()
            {
                Object = dockControl,
                Element = settings.Root
            });
            settings.SaveItems(dockControl.Items, settings.Root);
            return settings;
        }

        internal static C1DockSettings SavePreserve(C1DockControl dockControl)
        {
            // object -> xml element mapping
            C1DockSettings settings = dockControl.Save();

            // add name attributes
            foreach (DockSettingsItem item in settings.Items)
            {
                // The dock control entry at index 0 matches none of these type tests and gets no
                // extra attributes.
                if (item.Object is C1DockGroup)
                {
                    C1DockGroup group = item.Object as C1DockGroup;
                    if (!string.IsNullOrEmpty(group.Name))
                    {
                        XAttribute nameAttribute = new XAttribute("Name", group.Name);
                        item.Element.Add(nameAttribute);
                    }
                }

                if (item.Object is C1DockTabControl)
                {
                    C1DockTabControl tabControl = item.Object as C1DockTabControl;
                    if (!string.IsNullOrEmpty(tabControl.Name))
                    {
                        XAttribute nameAttribute = new XAttribute("Name", tabControl.Name);
                        item.Element.Add(nameAttribute);
                    }
                    // check if tab control is floating
                    for (int i = 0; i < dockControl.FloatingWindows.Count; i++)
                    {
                        // A tab control counts as floating when some floating window's adapter
                        // hosts it. Its position is written as "Left,Top", for example 100.5 and
                        // 40 become "100.5,40".
                        IWindow window = dockControl.FloatingWindows[i];
                        if (window.Adapter.Control == tabControl)
                        {
                            XAttribute floatingWindowLocationAttribute = new XAttribute("FloatingWindowLocation", string.Format(CultureInfo.InvariantCulture, "{0},{1}", window.Left, window.Top));
                            item.Element.Add(floatingWindowLocationAttribute);
                        }
                    }
                    
                }

                // add header and name attributes for tab items
                if (item.Object is C1DockTabItem)
                {
                    C1DockTabItem tabControlItem = item.Object as C1DockTabItem;
             
                    // The header is written only when it is a non-empty string, so non-string
                    // header content is not saved.
                    if (!string.IsNullOrEmpty(tabControlItem.Header as string))
                    {
                        XAttribute nameAttribute = new XAttribute("Header", tabControlItem.Header as string);
                        item.Element.Add(nameAttribute);
                    }

                    // This Name attribute is the key Load uses with preserveTabItems to find the
                    // existing tab item to reuse.
                    if (!string.IsNullOrEmpty(tabControlItem.Name))
                    {
                        XAttribute nameAttribute = new XAttribute("Name", tabControlItem.Name);
                        item.Element.Add(nameAttribute);
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Anything that is neither a group nor a tab control is cast to C1DockTabItem, so any
        /// other item type throws InvalidCastException.
        /// </summary>
        private void SaveItems(ItemCollection items, XElement parent)
        {
            foreach (object obj in items)
            {
                XElement elem;
                if (obj is C1DockGroup)
                {
                    C1DockGroup dockGroup = (C1DockGroup)obj;
                    elem = new XElement(XElementName_DockGroup);
                    Attributes(new AttributeWriter<C1DockGroup>() { elem = elem, obj = dockGroup });
                    SaveItems(dockGroup.Items, elem);
                }
                else if (obj is C1DockTabControl)
                {
                    C1DockTabControl dockTabControl = (C1DockTabControl)obj;
                    elem = new XElement(XElementName_DockTabControl);
                    Attributes(new AttributeWriter<C1DockTabControl>() { elem = elem, obj = dockTabControl });
                    SaveItems(dockTabControl.Items, elem);
                }
                else
                {
                    C1DockTabItem dockTabItem = (C1DockTabItem)obj;
                    elem = new XElement(XElementName_DockTabItem);
                    Attributes(new AttributeWriter<C1DockTabItem>() { elem = elem, obj = dockTabItem });
                }
                // This is added after the recursive call, so every child entry precedes its
                // container in _items.
                _items.Add(new DockSettingsItem()
                {
                    Object = obj,
                    Element = elem
                });
                // The element is attached after its children are built, so XML order follows item
                // order.
                parent.Add(elem);
            }
        }

        /// <summary>
        /// This is shared across all instances; Load assigns it and LoadItems reads it to position
        /// floating windows.
        /// </summary>
        private static C1DockControl loadedDockControl;
        /// <summary>
        /// Loaded objects are appended to dockControl.Items, not replacing what is there.
        /// Trace.Assert reports a root element with another name.
        /// </summary>
        internal static C1DockSettings Load(C1DockControl dockControl, XElement elem, bool preserveTabItems)
        {
            loadedDockControl = dockControl;
            Trace.Assert(elem.Name.LocalName == XElementName_DockControl);
            C1DockSettings settings = new C1DockSettings();
            settings.Root = elem;
            settings._items.Add(new DockSettingsItem()
            {
                Object = dockControl,
                Element = settings.Root
            });
            settings.LoadItems(dockControl.Items, elem, preserveTabItems);
            if (preserveTabItems)
            {
                // Pruning runs only after loading, because containers become empty only as their
                // tab items are moved into the new layout.
                ClearItems(dockControl.Items, dockControl);
            }
            return settings;
        }

        private void LoadItems(ItemCollection items, XElement parent, bool preserveItems)
        {
            foreach (XElement elem in parent.Elements())
            {
                object obj;
                // Elements with unknown names are skipped by the final continue and create neither
                // objects nor entries.
                if (elem.Name.LocalName == XElementName_DockGroup)
                {
                    C1DockGroup dockGroup = new C1DockGroup();
                    obj = dockGroup;
                    Attributes(new AttributeReader<C1DockGroup>() { elem = elem, obj = dockGroup });
                    LoadItems(dockGroup.Items, elem, preserveItems);
                }
                else if (elem.Name.LocalName == XElementName_DockTabControl)
                {
                    C1DockTabControl tabControl = new C1DockTabControl();
                    obj = tabControl;
                    Attributes(new AttributeReader<C1DockTabControl>() { elem = elem, obj = tabControl });
                    //read FloatingWindowLocation attribute
                    if (elem.Attribute("FloatingWindowLocation") != null)
                    {
                        // Reads the "x,y" text written by SavePreserve. Both parts are parsed as
                        // invariant-culture numbers.
                        string[] floatingWindowLocation = elem.Attribute("FloatingWindowLocation").Value.Split(',');
                        // A value without a comma makes index 1 throw IndexOutOfRangeException,
                        // and a non-numeric part throws FormatException.
                        double x = double.Parse(floatingWindowLocation[0], CultureInfo.InvariantCulture);
                        double y = double.Parse(floatingWindowLocation[1], CultureInfo.InvariantCulture);
                        tabControl.FloatingWindowLocation = new Point(x, y);
                    }
                    // Children load after the tab control's own attributes are applied.
                    LoadItems(tabControl.Items, elem, preserveItems);                    
                }
                else if (elem.Name.LocalName == XElementName_DockTabItem)
                {
                    C1DockTabItem tabControlItem = new C1DockTabItem();
                    //reuse the existing tab item with the same name
                    if(preserveItems)
                    {
                        // The lookup searches every item reachable from the dock control at
                        // _items[0], including items loaded earlier in this pass. Any failure,
                        // including no match, is rethrown as InvalidOperationException naming the
                        // element.
                        try
                        {
                            C1DockTabItem retval = null;
                            GetDockControlItemByName(elem.Attribute("Name").Value, (_items[0].Object as C1DockControl).Items, ref retval);
                            if (retval == null)
                                throw new InvalidOperationException();
                            tabControlItem = retval;
                            // The item leaves its current tab control before the items.Add below
                            // places it in its new one; it is not removed when its parent is not a
                            // tab control.
                            C1DockTabControl parentTabControl = tabControlItem.Parent as C1DockTabControl;
                            if (parentTabControl != null)
                            {
                                parentTabControl.Items.Remove(tabControlItem);
                            }
                        }
                        catch (Exception)
                        {
                            throw new InvalidOperationException(string.Format("There is no element can match this name in the list, maybe the element has been removed or closed. (Name:{0})", elem.Attribute("Name").Value));                            
                        }
                    }
                    obj = tabControlItem;
                    // Saved attributes are applied to reused items too, overwriting their current
                    // CanUserClose, IsSelectable and IsSelected.
                    Attributes(new AttributeReader<C1DockTabItem>() { elem = elem, obj = tabControlItem });
                }
                else
                    continue;

                items.Add(obj);
                // Only floating windows already listed whose adapter hosts this tab control are
                // moved to the stored location.
                if (obj is C1DockTabControl)
                {
                    C1DockTabControl tabControl = obj as C1DockTabControl;
                    for (int i = 0; i < loadedDockControl.FloatingWindows.Count; i++)
                    {
                        if (loadedDockControl.FloatingWindows[i].Adapter.Control == tabControl)
                        {
                            //设置location属性
                            loadedDockControl.FloatingWindows[i].Left = tabControl.FloatingWindowLocation.X;
                            loadedDockControl.FloatingWindows[i].Top = tabControl.FloatingWindowLocation.Y;
                            
                        }
                    }
                }
                _items.Add(new DockSettingsItem()
                {
                    Object = obj,
                    Element = elem
                });
            }
        }
        /// <summary>
        /// Depth-first search by Name. The break ends only the current collection's loop, and later
        /// sibling containers are still searched, so with duplicate names the last match found is
        /// kept and retval stays null when nothing matches.
        /// </summary>
        private void GetDockControlItemByName(string name, ItemCollection items, ref C1DockTabItem retval)
        {
            foreach (object item in items)
            {
                if (item is C1DockGroup)
                {
                    C1DockGroup tabgroupitem = item as C1DockGroup;
                    GetDockControlItemByName(name, tabgroupitem.Items, ref retval);              
                }
                else if (item is C1DockTabControl)
                {
                    C1DockTabControl tabcontrolitem = item as C1DockTabControl;
                    GetDockControlItemByName(name, tabcontrolitem.Items, ref retval);
                
                }
                else if (item is C1DockTabItem)
                {
                    C1DockTabItem tabitem = item as C1DockTabItem;
                    if (tabitem.Name.Equals(name))
                    {
                        retval = tabitem;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks backward so removing index i does not shift items not yet visited. Groups are
        /// cleared recursively and then removed if empty, tab controls are removed only when empty,
        /// and tab items are left alone. For example, a group holding one empty tab control loses
        /// that control and then is removed itself.
        /// </summary>
        private static void ClearItems(ItemCollection dockItems, C1DockControl dockControl)
        {
            int count = dockItems.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                C1DockGroup dockGroup = dockItems[i] as C1DockGroup;
                C1DockTabControl tabControl = dockItems[i] as C1DockTabControl;
                if (dockGroup != null)
                {
                    if (dockGroup.Items.Count > 0)
                        ClearItems(dockGroup.Items, dockControl);
                    if (dockGroup.Items.Count == 0)
                        dockItems.Remove(dockGroup);
                }
                else if (tabControl != null && tabControl.Items.Count == 0)
                {
                    dockItems.RemoveAt(i);
                    // A removed floating tab control also has its window detached from the
                    // adapter, closed and dropped from FloatingWindows, stopping at the first
                    // matching window.
                    if (tabControl.DockMode == DockMode.Floating)
                    {
                        for (int j = dockControl.FloatingWindows.Count - 1; j >= 0; j--)
                        {
                            IWindow window = dockControl.FloatingWindows[j];
                            if (window.Adapter.Control.Equals(tabControl))
                            {
                                window.Adapter.Window = null;
                                window.Adapter = null;
                                window.Close();
                                dockControl.FloatingWindows.Remove(window);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A plain property lambda has a MemberExpression body, while a body wrapped in a
        /// conversion is unwrapped through UnaryExpression.Operand. Any other body shape throws
        /// InvalidCastException.
        /// </summary>
        private static string GetMemberName<T, Y>(Expression<Func<T, Y>> expr)
        {
            System.Linq.Expressions.Expression body = expr.Body;
            MemberExpression member = body as MemberExpression;
            if (member == null)
                member = (MemberExpression)((UnaryExpression)body).Operand;
            return member.Member.Name;
        }

        /// <summary>
        /// One list serves both saving and loading, and entries run in this order. A new entry
        /// needs a public static field named after the property plus "Property", and it round-trips
        /// only when it is a settable enum, int, double or bool property.
        /// </summary>
        private static void Attributes(AttributeDeclarer<C1DockTabControl> d)
        {
            d.Declare(x => x.CanUserDock);
            d.Declare(x => x.CanUserFloat);
            d.Declare(x => x.CanUserHide);
            d.Declare(x => x.CanUserReorder);
            d.Declare(x => x.CanUserSlide);
            d.Declare(x => x.Dock);
            d.Declare(x => x.DockHeight);
            d.Declare(x => x.DockMinHeight);
            d.Declare(x => x.DockMinWidth);
            d.Declare(x => x.DockMode);
            d.Declare(x => x.DockWidth);
            d.Declare(x => x.HorizontalFill);
            d.Declare(x => x.SelectedIndex);
            d.Declare(x => x.ShowHeader);
            d.Declare(x => x.ShowMenu);
            d.Declare(x => x.ShowSingleTab);
            d.Declare(x => x.TabItemClose);
            d.Declare(x => x.TabItemShape);
            d.Declare(x => x.TabStripHorizontalAlignment);
            d.Declare(x => x.TabStripMenuVisibility);
            d.Declare(x => x.TabStripOverlapDirection);
            d.Declare(x => x.TabStripOverlap);
            d.Declare(x => x.TabStripPlacement);
            d.Declare(x => x.TabStripVerticalAlignment);
            d.Declare(x => x.VerticalFill);
        }

        /// <summary>
        /// Groups persist only their docking side and mode; their layout comes from child order.
        /// </summary>
        private static void Attributes(AttributeDeclarer<C1DockGroup> d)
        {
            d.Declare(x => x.Dock);
            d.Declare(x => x.DockMode);
        }

        /// <summary>
        /// Tab items persist only these flags; names and headers come from SavePreserve.
        /// </summary>
        private static void Attributes(AttributeDeclarer<C1DockTabItem> d)
        {
            d.Declare(x => x.CanUserClose);
            d.Declare(x => x.IsSelectable);
            d.Declare(x => x.IsSelected);
        }
    }
}

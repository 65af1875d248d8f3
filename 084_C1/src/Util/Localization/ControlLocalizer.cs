/*
 * Translates the texts of a Windows Forms control tree and its related objects by looking them up
 * in per-form string tables, and serves description, category and plain text strings by key. The
 * four static tables are created together on first use and handed to
 * LocalizationTables.LoadTablesForCulture with the current culture's name. LocalizeControlTree
 * picks a form table by control name and then by each Control-derived base type name, and passes
 * it to LocalizeControlProperties. That method recurses through nested controls and, through
 * LocalizeMenuItems and the Resolv overloads, into menus, tool strips, tooltips, grid styles,
 * column headers, file dialogs and string lists. Every string goes through TranslateText, and a
 * text with no entry is left unchanged.
 */
namespace C1.Util.Localization
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using System.Reflection;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    /// <summary>
    /// Generic class to control form localization.
    /// </summary>
    internal class ControlLocalizer
    {
        #region ** fields
        /// <summary>
        /// HashForm maps a control or type name to a nested Hashtable whose keys are source texts
        /// and whose values are translated texts. The other three map a key straight to a string.
        /// All four are null until Initialize runs.
        /// </summary>
        private static Hashtable HashDescription;
        private static Hashtable HashCategory;
        private static Hashtable HashText;
        private static Hashtable HashForm;

        #endregion

        /// <summary>
        /// Creates all four tables at once, so after any getter triggers it, the null checks in the
        /// other getters already pass. A second call would replace every table with a fresh load.
        /// </summary>
        private static void Initialize()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            HashDescription = new Hashtable();
            HashCategory = new Hashtable();
            HashText = new Hashtable();
            HashForm = new Hashtable();
            LocalizationTables.LoadTablesForCulture(HashDescription, HashCategory, HashText, HashForm, culture.Name);
        }

        internal static string GetDescription(string key)
        {
            if (HashDescription == null)
                Initialize();

            // A key with no entry gives null, because the Hashtable indexer returns null instead
            // of throwing. Callers such as LocalizedCategoryAttribute supply their own fallback.
            return (string)HashDescription[key];
        }

        internal static string GetCategory(string key)
        {
            if (HashCategory == null)
                Initialize();

            return (string)HashCategory[key];
        }

        internal static string GetText(string key)
        {
            if (HashText == null)
                Initialize();

            // Unlike the description and category getters, this one returns the key itself when
            // there is no entry, so a non-null key always yields displayable text.
            string text = (string)HashText[key];
            if (text == null)
                return key;
            return text;
        }

        /// <summary>
        /// Applies only the table stored under the control's own Name and skips the base type names
        /// that LocalizeControlTree also tries. A control whose name has no entry is left
        /// untouched.
        /// </summary>
        internal static void LocalizeNamedControl(System.Windows.Forms.Control ctl, IContainer components)
        {
            if (HashForm == null)
                Initialize();

            if (HashForm != null && HashForm.Contains(ctl.Name))
            {
                Hashtable hash = (Hashtable)HashForm[ctl.Name];
                LocalizeControlProperties(ctl, components, hash);
            }
        }

        /// <summary>
        /// Translate all found language strings in all controls in form controls.
        /// </summary>
        /// <param name="ctl">Root application contol, usually main application form.</param>
        /// <param name="components">
        /// Optional <see cref="IContainer" /> of the main form.
        /// It allows to localize all multi-instance-style controls (ToolTips, etc).
        /// </param>
        /// <param name="extraObjs">
        /// Optional extra objects to translate (context menus, column headers, file dialogs, lists).
        /// </param>
        internal static void LocalizeControlTree(
            System.Windows.Forms.Control ctl, IContainer components, object[] extraObjs)
        {
            if (HashForm == null)
                Initialize();

            if (HashForm != null)
            {
                Type currtype = ctl.GetType();
                string currname = ctl.Name;

                // Tries the control's Name first, then the short name of each base type while that
                // type still derives from Control; the runtime type's own name is never tried. For
                // a control named "mainForm" of type Ns.MyForm deriving from Form, the keys are
                // "mainForm", "Form", "ContainerControl", "ScrollableControl" and "Control", and
                // the loop stops at Component. Each matching table is applied in turn to texts
                // that earlier matches may already have replaced.
                while (true)
                {
                    if (HashForm.Contains(currname))
                    {
                        Hashtable hash = (Hashtable)HashForm[currname];
                        LocalizeControlProperties(ctl, components, hash);
                        if (extraObjs != null)
                        {
                            foreach (object extraObj in extraObjs)
                            {
                                // Extra objects are localized with the same table as the control,
                                // once for each table that matches.
                                Resolv(extraObj, hash);
                            }
                        }
                    }

                    // support for classes, derived from standard UI controls (always have <default> name)
                    currtype = currtype.BaseType;
                    if (!typeof(System.Windows.Forms.Control).IsAssignableFrom(currtype)) break;
                    // Removes the namespace prefix from FullName. For a nested type the result
                    // keeps the outer class, for example "Outer+Inner".
                    currname = currtype.FullName.Replace(currtype.Namespace + ".", string.Empty);
                }
            }
        }

        internal static void LocalizeControl(System.Windows.Forms.Control ctl, IContainer components)
        {
            // Same as LocalizeControlTree with no extra objects.
            LocalizeControlTree(ctl, components, null);
        }

        /// <summary>
        /// Localizes one control with the given text table, then recurses into every child with the
        /// same table and the same components container. A property is replaced only when
        /// TranslateText finds an entry, so unmatched text stays as it is. InHashForm must not be
        /// null whenever a property has non-empty text.
        /// </summary>
        internal static void LocalizeControlProperties(
            System.Windows.Forms.Control ctl, IContainer components, Hashtable InHashForm)
        {
            string str = TranslateText(ctl.Text, InHashForm);
            if (str != null)
                ctl.Text = str;

            if (ctl.ContextMenu != null)
                LocalizeMenuItems(ctl.ContextMenu.MenuItems, InHashForm);

            // find tooltips, that linked with UserControl
            if (ctl is UserControl && components == null)
            {
                // With no container, the UserControl's own ToolTip fields are gathered by
                // reflection into a new Container. Because components is then passed to the
                // recursive calls, nested controls also get their tooltips from these ToolTips.
                // Only fields typed exactly as ToolTip, among those GetFields returns for the
                // runtime type with NonPublic | Instance, are found.
                FieldInfo[] fs = ctl.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo f in fs)
                {
                    if (f.FieldType == typeof(System.Windows.Forms.ToolTip))
                    {
                        ToolTip tt = f.GetValue(ctl) as ToolTip;
                        if (components == null)
                            components = new Container();
                        components.Add(tt);
                    }
                }
            }
            
            if (components != null)
            {
                // For each ToolTip in the container, the tooltip set for this control is looked up
                // as one whole string. GetToolTip gives an empty string when none is set, and
                // TranslateText skips empty strings.
                foreach (IComponent c in components.Components)
                {
                    ToolTip tools = c as ToolTip;
                    if (tools != null)
                    {
                        str = tools.GetToolTip(ctl);
                        str = TranslateText(str, InHashForm);
                        if (str != null)
                            tools.SetToolTip(ctl, str);
                    }
                }
            }

            if (ctl is System.Windows.Forms.LinkLabel)
            {
                str = ctl.Text;
                LinkLabel ll = null;

                if (ctl is LinkLabel)
                    ll = (LinkLabel)ctl;

                // Runs for every LinkLabel, translated or not, after Text was replaced above.
                // Example: "Visit <our site> now" gives start 6 and end 15. Removing the brackets
                // gives "Visit our site now", and LinkArea(6, 15 - 6 - 1 = 8) covers exactly "our
                // site". Every '<' and '>' in the text is removed, but only the first of each sets
                // the area.
                int start = str.IndexOf('<');
                int end = str.IndexOf('>');

                //if text contain <Link text> - remove <> symbols and change the LinkArea
                if ((start > -1) && (end > -1) && end > start)
                {
                    str = str.Replace("<", "");
                    str = str.Replace(">", "");
                    ll.Text = str;
                    ll.LinkArea = new LinkArea(start, end - start - 1);
                }
                else
                {
                    //If the link area is not specified, then the whole text is set as the link.
                    ll.LinkArea = new LinkArea(0, str.Length);
                }
            }

            // Each legacy ToolBar button has text, a tooltip and an optional drop-down menu, and
            // each is localized separately with the same table.
            if (ctl is System.Windows.Forms.ToolBar)
            {
                foreach (ToolBarButton tbut in ((ToolBar)ctl).Buttons)
                {
                    str = TranslateText(tbut.Text, InHashForm);
                    if (str != null)
                        tbut.Text = str;

                    str = TranslateText(tbut.ToolTipText, InHashForm);
                    if (str != null)
                        tbut.ToolTipText = str;

                    if (tbut.DropDownMenu != null && tbut.DropDownMenu.MenuItems != null)
                    {
                        LocalizeMenuItems(tbut.DropDownMenu.MenuItems, InHashForm);
                    }
                }
            }

            // The Items call binds at compile time to the ToolStripItemCollection overload of
            // Resolv, which also descends into drop-down items and combo box lists.
            if (ctl is System.Windows.Forms.ToolStrip)
            {
                // items
                Resolv(((ToolStrip)ctl).Items, InHashForm);
            }

            if (ctl is System.Windows.Forms.StatusStrip)
            {
                // items
                Resolv(((StatusStrip)ctl).Items, InHashForm);
            }

            // The TabPage text is already handled at the top, so only its tooltip needs its own
            // lookup.
            if (ctl is System.Windows.Forms.TabPage)
            {
                TabPage tp = (TabPage)ctl;

                str = TranslateText(tp.ToolTipText, InHashForm);
                if (str != null)
                    tp.ToolTipText = str;
            }

            // Only a Form's main menu is reached here; context menus were handled above.
            if (ctl as System.Windows.Forms.Form != null)
            {
                System.Windows.Forms.Form form = ctl as System.Windows.Forms.Form;

                if (form.Menu != null)
                {
                    LocalizeMenuItems(form.Menu.MenuItems, InHashForm);
                }
            }
            // find grid styles (if possible)
            System.Windows.Forms.DataGrid grid = ctl as System.Windows.Forms.DataGrid;
            // Only DataGrid column header texts are reached, through the column styles of each
            // table style.
            if (grid != null)
            {
                Resolv(grid.TableStyles, InHashForm);
            }

            // Go through all nested controls.
            foreach (System.Windows.Forms.Control item in ctl.Controls)
                LocalizeControlProperties(item, components, InHashForm);
        }

        // menu
        internal static void LocalizeMenuItems(Menu.MenuItemCollection mics, Hashtable InHashForm)
        {
            // Walks the menu tree depth-first: each item's text is translated, then its submenu
            // with the same table.
            foreach (MenuItem mi in mics)
            {
                string newText = TranslateText(mi.Text, InHashForm);
                if (newText != null)
                    mi.Text = newText;

                if (mi.MenuItems != null)
                    LocalizeMenuItems(mi.MenuItems, InHashForm);
            }
        }

        // resolv extra objects from enumeration
        private static void Resolv(object extraObj, Hashtable InHashForm)
        {
            // Dispatches an extra object by its runtime type. The column header check has to come
            // before the IList check, because ColumnHeaderCollection also implements IList and
            // would otherwise be treated as a list of strings. Objects of any other type are
            // ignored.
            if (extraObj is System.Windows.Forms.ContextMenu)
            {
                LocalizeMenuItems(((System.Windows.Forms.ContextMenu)extraObj).MenuItems, InHashForm);
                return;
            }

            if (extraObj is ListView.ColumnHeaderCollection)
            {
                // The cast picks the typed overload at compile time. Passing the object unchanged
                // would call this same overload again without end; the same holds for the
                // FileDialog and IList branches.
                Resolv((ListView.ColumnHeaderCollection)extraObj, InHashForm);
                return;
            }

            if (extraObj is System.Windows.Forms.FileDialog)
            {
                Resolv((System.Windows.Forms.FileDialog)extraObj, InHashForm);
                return;
            }

            if (extraObj is System.Collections.IList)
            {
                Resolv((System.Collections.IList)extraObj, InHashForm);
                return;
            }
        }

        // list view
        private static void Resolv(ListView.ColumnHeaderCollection chc, Hashtable InHashForm)
        {
            if (chc != null)
            {
                foreach (System.Windows.Forms.ColumnHeader ch in chc)
                {
                    string newText = TranslateText(ch.Text, InHashForm);
                    if (newText != null)
                        ch.Text = newText;
                }
            }
        }

        // open file dialog
        private static void Resolv(System.Windows.Forms.FileDialog fd, Hashtable InHashForm)
        {
            if (fd != null)
            {
                string newText;

                // Title
                newText = TranslateText(fd.Title, InHashForm);
                if (newText != null)
                    fd.Title = newText;

                // Filter
                newText = TranslateText(fd.Filter, InHashForm);
                if (newText != null)
                    fd.Filter = newText;
            }
        }

        // data grid styles
        private static void Resolv(GridTableStylesCollection gtsc, Hashtable InHashForm)
        {
            if (gtsc != null)
            {
                // go thru TableStyles
                foreach (DataGridTableStyle dgts in gtsc)
                {
                    // go thru columns
                    Resolv(dgts.GridColumnStyles, InHashForm);
                }
            }
        }

        // data grid columns
        private static void Resolv(GridColumnStylesCollection gcsc, Hashtable InHashForm)
        {
            if (gcsc != null)
            {
                foreach (DataGridColumnStyle dgts in gcsc)
                {
                    string newText = TranslateText(dgts.HeaderText, InHashForm);
                    if (newText != null)
                        dgts.HeaderText = newText;
                }
            }
        }

        // toolstrip items
        private static void Resolv(System.Windows.Forms.ToolStripItemCollection tsic, Hashtable InHashForm)
        {
            if (tsic != null)
            {
                // Recursion through DropDownItems covers menus of any depth. A ToolStripComboBox's
                // Items go to the IList overload, which replaces only string entries.
                foreach (System.Windows.Forms.ToolStripItem tsi in tsic)
                {
                    // text
                    string newText = TranslateText(tsi.Text, InHashForm);
                    if (newText != null)
                        tsi.Text = newText;

                    // tooltip
                    newText = TranslateText(tsi.ToolTipText, InHashForm);
                    if (newText != null)
                        tsi.ToolTipText = newText;

                    // subitems
                    if (tsi is System.Windows.Forms.ToolStripDropDownItem)
                        Resolv(((System.Windows.Forms.ToolStripDropDownItem)tsi).DropDownItems, InHashForm);
                    // combo items
                    else if (tsi is System.Windows.Forms.ToolStripComboBox)
                        Resolv(((System.Windows.Forms.ToolStripComboBox)tsi).Items, InHashForm);
                }
            }
        }

        /// <summary>
        /// Returns the translation of s from the table, or null when s is null, empty or has no
        /// entry; callers treat null as "keep the current text". A table value that is not a string
        /// makes the cast throw.
        /// </summary>
        internal static string TranslateText(string s, Hashtable InHashForm)
        {
            if(!string.IsNullOrEmpty(s))
                return (string)InHashForm[s];

            return null;
        }

        private static void Resolv(System.Collections.IList col, Hashtable InHashForm)
        {
            // Read-only lists are skipped because assigning col[i] would throw. Only string
            // elements are translated, in place; other elements and the list length are left as
            // they are.
            if (col != null && !col.IsReadOnly)
            {
                for (int i = 0; i < col.Count; i++)
                {
                    string s = col[i] as string;
                    if (s != null)
                    {
                        s = TranslateText(s, InHashForm);
                        if (s != null)
                            col[i] = s;
                    }
                }
            }
        }
    }
}

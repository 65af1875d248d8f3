/*
 * Builds the design-time attribute table that the designer reads for a control assembly. The
 * AttributeTable getter creates a fresh AttributeTableBuilder and fills it with Description
 * attributes taken from XML documentation embedded as a resource. It then calls the subclass's
 * AttributeTableHook, whose calls to helpers such as Main, Basic, Part and NoBrowsable register
 * toolbox category, toolbox visibility and feature providers for each control type through the
 * shared Builder. Toolbox visibility in some helpers depends on the host process, detected once
 * from the main module name. Nested parent adapters decide how dropped controls become a
 * ContentControl's content or an ItemsControl's items, and a feature connector runs wrapped
 * default initializers as model items are added.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Features;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.ComponentModel;
using System.Diagnostics;

using System.Linq.Expressions;
using Microsoft.Windows.Design.Services;



public abstract class ProvideAttributeTableBase : IProvideAttributeTable
{
    #region ** fields

    /// <summary>
    /// Evaluated once, when the type is initialized; only an exact, case-sensitive match on
    /// "devenv.exe" selects VisualStudio, and any other process name counts as Expression.
    /// </summary>
    static HostType HostType = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName == "devenv.exe" ? HostType.VisualStudio : HostType.Expression;
    /// <summary>
    /// Cache for IsVS2012OrGreater; stays null until an AppDomain manager has been seen.
    /// </summary>
    static bool? _isVS2012OrGreater = null;

    #endregion

    #region ** nested classes

    /// <summary>
    /// Generic adapter for any object that accepts a content item.
    /// </summary>
    public class ContentControlParentAdapter : ParentAdapter
    {
        public override bool CanParent(ModelItem parent, Type childType)
        {
            // Accepts a child only when the parent is a ContentControl whose Content is still
            // unset, so an existing child is never replaced.
            return (typeof(System.Windows.Controls.ContentControl).IsAssignableFrom(parent.ItemType) && !parent.Content.IsSet);
        }

        public override void Parent(ModelItem newParent, ModelItem child)
        {
            // Does nothing when either item is null or the content was filled since CanParent ran.
            if (newParent != null && child != null && !newParent.Content.IsSet)
            {
                // We have to remove any HorizontalAlignment, VerticalAlignment, Width setting from Child if 
                // it does not make sense for newParent.
                child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.HorizontalAlignment)].ClearValue();
                // Clearing these on the model removes the values from the child's markup, so the
                // new parent's layout decides them.
                child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.VerticalAlignment)].ClearValue();
                child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.Margin)].ClearValue();

                // Set last, after the child's layout values are cleared.
                newParent.Content.SetValue(child);
            }
        }

        public override void RemoveParent(ModelItem currentParent, ModelItem newParent, ModelItem child)
        {
            // We are handling the removal of the child's parent here. This will only handle the case of parenting a 
            // child with no parent to the control.
            if (currentParent != null)
            {
                // Clears the whole Content of the old parent; the child argument is not checked,
                // because a ContentControl holds at most one child.
                currentParent.Content.ClearValue();
            }
        }
    }

    /// <summary>
    /// Generic adapter for any ItemsControl that enables adding instances of a specific item type.
    /// </summary>
    /// <typeparam name="TItemsControl">The type of the controls to use this parent adapter for.</typeparam>
    public abstract class ItemsControlParentAdapter<TItemsControl> : ParentAdapter where TItemsControl : ItemsControl
    {
        /// <summary>
        /// Override to find the selected item.
        /// </summary>
        protected abstract object FindSelectedItem(TItemsControl itemControl);

        /// <summary>
        /// Override to indicate childType that accepts.
        /// </summary>
        protected abstract bool IsItemAssignableFrom(Type childType);

        public override bool CanParent(ModelItem parent, Type childType)
        {
            // Both checks are needed: the parent must be a TItemsControl and the dragged type must
            // be one the subclass accepts as an item.
            if (typeof(TItemsControl).IsAssignableFrom(parent.ItemType) && IsItemAssignableFrom(childType))
            {
                return true;
            }

            return false;
        }

        public override void Parent(ModelItem newParent, ModelItem child)
        {
            if (newParent != null && child != null)
            {
                // Appends at the end of the parent's content collection, so the new item becomes
                // the last one.
                newParent.Content.Collection.Add(child);
            }
        }

        public override void RemoveParent(ModelItem currentParent, ModelItem newParent, ModelItem child)
        {
            // By implementing this, we are handling the removal of the child's parent.
            // This will only handle the case of parenting a child with no parent to the control.
            if (currentParent != null && child != null)
            {
                // Removes only this child; the other items stay in place.
                currentParent.Content.Collection.Remove(child);
            }
        }

        /// <summary>
        /// Lets a drop on the items control go to the item currently selected in the running
        /// control, when the dragged type is not itself an item.
        /// </summary>
        public override ModelItem RedirectParent(ModelItem parent, Type childType)
        {
            if (typeof(TItemsControl).IsAssignableFrom(parent.ItemType))
            {
                // An item type stays on the items control, so CanParent and Parent add it to the
                // collection.
                if (IsItemAssignableFrom(childType)) // it is a subitem we are trying to paste, no need to redirect.
                {
                    return parent;
                }

                // An empty collection has no selection to redirect to, so the base behaviour
                // applies.
                if (parent.Content.Collection.Count > 0)
                {
                    // Works on the live control rather than the model, because only the control
                    // knows its selection.
                    TItemsControl control = (TItemsControl)parent.GetCurrentValue();
                    object selectedItem = this.FindSelectedItem(control);
                    if (selectedItem != null)
                    {
                        // attempt to locate parent corresponding to selected item.  
                        ModelItem selectedModelItem = null;
                        // Maps the runtime selection back to its model item by comparing each
                        // child's current value with Equals; the first match wins.
                        foreach (ModelItem child in parent.Content.Collection)
                        {
                            if (child.GetCurrentValue().Equals(selectedItem))
                            {
                                selectedModelItem = child;
                                break;
                            }
                        }

                        if (selectedModelItem != null)
                        {
                            return selectedModelItem;
                        }
                    }
                }
            }

            // Reached when the parent is not a TItemsControl, nothing is selected, or no child
            // matches the selection.
            return base.RedirectParent(parent, childType);
        }
    }

    public abstract class ItemsControlParentAdapter<TItemsControl, TItem> : ItemsControlParentAdapter<TItemsControl> where TItemsControl : System.Windows.Controls.ItemsControl
    {
        /// <summary>
        /// Accepts TItem itself and any type derived from it; TItem carries no constraint, so an
        /// interface works as well.
        /// </summary>
        protected override bool IsItemAssignableFrom(Type childType)
        {
            return typeof(TItem).IsAssignableFrom(childType);
        }
    }

    public class ItemParentAdapter<TItem> : ContentControlParentAdapter
    {
        public override bool CanParent(ModelItem parent, Type childType)
        {
            // Refuses to nest a TItem inside another TItem, e.g. dragging one item onto another;
            // any other case falls through to the ContentControl rules.
            if (typeof(TItem).IsAssignableFrom(parent.ItemType) && typeof(TItem).IsAssignableFrom(childType))
            {
                return false;
            }

            return base.CanParent(parent, childType);
        }
    }

    #endregion
    #region ** virtual & abstract

    /// <summary>
    /// Subclasses register their types here; Builder is already created and holds the description
    /// attributes when this runs.
    /// </summary>
    protected abstract void AttributeTableHook();

    public AttributeTable AttributeTable
    {
        get
        {
            try
            {
                // A new builder on every read, so each table is built from scratch and the helpers
                // below always write to the current one.
                Builder = new AttributeTableBuilder();
                // Any exception here is ignored, so a design assembly without a usable XML
                // resource still gets the attributes from AttributeTableHook.
                AddDescriptions(this.GetType().Assembly, this.Builder);
            }
            catch (Exception)
            {
            }

            try
            {
                // Must come after the builder is created, since every helper writes through
                // Builder; exceptions from the hook reach the caller unchanged.
                AttributeTableHook();
                return Builder.CreateTable();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Null until AttributeTable is first read, so the helper methods only work while that getter
    /// is running.
    /// </summary>
    protected AttributeTableBuilder Builder { get; private set; }

    protected static bool IsVS2012OrGreater
    {
        get
        {
            // The result is cached only once a manager exists; with no manager the property
            // returns false and checks again on the next read.
            if (!_isVS2012OrGreater.HasValue)
            {
                var newAppDomainManager = AppDomain.CurrentDomain.DomainManager;
                if (newAppDomainManager != null)
                {
                    var name = newAppDomainManager.GetType().Name;
                    // True only for an exact ordinal match of the manager's type name.
                    _isVS2012OrGreater = (string.CompareOrdinal(name, "ProcessAppDomainManager") == 0);
                }
            }

            if (!_isVS2012OrGreater.HasValue)
            {
                return false;
            }

            return _isVS2012OrGreater.Value;
        }
    }
    #endregion
    #region ** protected methods

    protected void AddCustomAttributes<T>(params Attribute[] attributes)
    {
        // Type-level attributes; see the overload below for member-level ones.
        Builder.AddCustomAttributes(typeof(T), attributes);
    }

    protected void AddCustomAttributes<T>(Expression<Func<T, object>> expr, params Attribute[] attributes)
    {
        // The member name comes from a lambda such as x => x.Margin, so the name is checked at
        // compile time.
        Builder.AddCustomAttributes(typeof(T), GetMemberName(expr), attributes);
    }

    /// <summary>
    /// Shared by every registration helper. It always adds the NagProvider feature, then optionally
    /// the About context menu feature on one type in the hierarchy.
    /// </summary>
    private void Common(Type type, bool? addAboutContextMenuItem = null)
    {
        // Added unconditionally for every type that passes through a helper.
        Builder.AddCustomAttributes(type, new Attribute[]
            {
                new FeatureAttribute(typeof(NagProvider))
            });

        // VS2012 requires it, blend doesn't care.
        if (addAboutContextMenuItem == null)
        {
            // if it doesn't have any custom context menu items, and isn't a c1 abstract control
            // we should add the about context menu.
            addAboutContextMenuItem = !GetBaseTypes(type).Any(t => t.Assembly.GetName().Name.StartsWith("C1.") && !t.IsAbstract);
        }

        // When the caller gives no value, the lambda above decides. It yields false if any base
        // type comes from an assembly whose name starts with the tested prefix and is not
        // abstract, since such a base already provides the menu.
        if (addAboutContextMenuItem.Value) 
        {
            // Only the most derived type having its context menu custom items order attribute has an effect.
            foreach (var t in GetBaseTypes(type, true))
            {
                // Walks from the type itself toward object and marks only the first type whose
                // assembly carries the product-info attribute.
                if (IsC1Assembly(t.Assembly))
                {
                    Builder.AddCustomAttributes(t, new Attribute[]
                    {
                        new FeatureAttribute(typeof(AboutContextMenuProvider))
                    });
                    // Stops after one type so the menu item is registered only once in the
                    // hierarchy.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Matches the attribute by simple type name, so the attribute type does not need to be
    /// referenced.
    /// </summary>
    private static bool IsC1Assembly(Assembly asm)
    {
        foreach (var attr in asm.GetCustomAttributes(false))
        {
            // The comparison is ordinal and case-sensitive.
            if (attr.GetType().Name == "C1ProductInfoAttribute") 
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Lazily yields the type (when includeSelf is true) and then each base type in turn, object
    /// included. For example, a class derived directly from FrameworkElement yields
    /// FrameworkElement, UIElement, Visual, DependencyObject, DispatcherObject and object.
    /// </summary>
    private static IEnumerable<Type> GetBaseTypes(Type type, bool includeSelf = false)
    {
        // With includeSelf false, the type itself is never returned.
        if (includeSelf) yield return type;

        do
        {
            // The check below ends the walk once object is reached or BaseType is null, as for
            // interfaces.
            type = type.BaseType;
            if (type != null)
                yield return type;
        }
        while (type != null && type != typeof(object));
    }


    /// <summary>
    /// Adds only the shared features and sets no toolbox category or visibility.
    /// </summary>
    protected void Common<T>() where T : FrameworkElement
    {
        Common(typeof(T));
    }

    /// <summary>
    /// Visible in the top-level toolbox category; addAboutContextMenuItem overrides the automatic
    /// choice in Common.
    /// </summary>
    protected void Main<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
    {
        Common(typeof(T), addAboutContextMenuItem);

        // The second argument is true here but false for the other categories.
        AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor", true));
        AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
    }
    
    /// <summary>
    /// Like Main, but in the Basic Controls subcategory, always visible, and with the automatic
    /// About menu choice.
    /// </summary>
    protected void Basic<T>() where T : FrameworkElement
    {
        Common(typeof(T));
        
        AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Basic Controls", false));
        AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
    }

    /// <summary>
    /// Remove ToolboxBrowsable and assign the toolbox category for the type IFF we are in blend, if we 
    /// are in VS then remove it.
    /// </summary>
    protected void BasicBlendOnly<T>() where T : FrameworkElement
    {
        // Shared features are added before the host-dependent toolbox attributes.
        Common(typeof(T));

        // Neither case adds a category when the host is devenv.exe, because the type is hidden
        // there anyway.
        switch (HostType)
        {
            case HostType.Expression:
                AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Basic Controls", false));
                AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
                break;
            case HostType.VisualStudio:
                AddCustomAttributes<T>(ToolboxBrowsableAttribute.No); 
                break;
        }
    }

    /// <summary>
    /// Make the type browsable and assign the toolbox category for the type.
    /// </summary>
    protected void Panel<T>() where T : FrameworkElement
    {
        // Always visible, in the Panels subcategory.
        Common(typeof(T));

        AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Panels", false));
        AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);        
    }

    /// <summary>
    /// Remove ToolboxBrowsable and assign the toolbox category for the type.
    /// IFF we are in blend, if we are in VS then remove it.
    /// </summary>
    /// <param name="type">The type.</param>
    private void Part(Type type, bool? addAboutContextMenuItem = null)
    {
        // The caller's choice for the About menu is passed through; the toolbox handling below
        // mirrors BasicBlendOnly with the Control Parts category.
        Common(type, addAboutContextMenuItem);

        // The same host switch as in BasicBlendOnly, using the non-generic builder call because
        // only a Type is available.
        switch (HostType)
        {
            case HostType.Expression:
                Builder.AddCustomAttributes(type, new ToolboxCategoryAttribute("VelteNor/Control Parts", false));
                Builder.AddCustomAttributes(type, ToolboxBrowsableAttribute.Yes);
                break;
            case HostType.VisualStudio:
                Builder.AddCustomAttributes(type, ToolboxBrowsableAttribute.No);
                break;
        }
    }

    /// <summary>
    /// For generic types that cannot be given as a type argument, such as open generic definitions.
    /// </summary>
    protected void PartGeneric(Type type)
    {
        // Both conditions are only checked through Trace.Assert; Part is called afterwards either
        // way.
        System.Diagnostics.Trace.Assert(type.IsGenericType);
        System.Diagnostics.Trace.Assert(typeof(FrameworkElement).IsAssignableFrom(type));
        Part(type);
    }

    /// <summary>
    /// The generic form; T's constraint already guarantees a FrameworkElement.
    /// </summary>
    protected void Part<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
    {
        Part(typeof(T), addAboutContextMenuItem);
    }

    /// <summary>
    /// Hidden from the toolbox on every host, but still given the shared features.
    /// </summary>
    protected void NoBrowsable<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
    {
        Common(typeof(T), addAboutContextMenuItem);
        AddCustomAttributes<T>(ToolboxBrowsableAttribute.No);
    }

    /// <summary>
    /// Used to get a property or event name.
    /// </summary>
    /// <remarks>
    /// When adding an attribute to a dependency property, notice that we specify the property name as a 
    /// plain string (such as "Cells" or "IsReadOnly"). At the moment there is no IntelliSense to provide you 
    /// with valid property names. Also, if you later change the property name for some reason without 
    /// updating provideattributetable, it will not be automatically renamed by Visual Studio®, and the design-time 
    /// attribute will be lost on your control. We use very simple properties as a workaround. 
    /// Unit tests may be used to check property names in provider attributes.
    /// </remarks>
    public static string GetMemberName<T>(Expression<Func<T, object>> expr)
    {
        // Reference-typed members give a MemberExpression body directly. Value-typed members are
        // boxed to object, so the body is a Convert UnaryExpression wrapping the member. For
        // example, x => x.Margin yields "Margin". Any other body shape throws
        // InvalidCastException.
        MemberExpression memberExpression = expr.Body as MemberExpression ?? (MemberExpression)((UnaryExpression)expr.Body).Operand;
        return memberExpression.Member.Name;
    }

    /// <summary>
    /// Combines the declaring type T with the member name, as needed to index ModelItem.Properties.
    /// </summary>
    protected static PropertyIdentifier GetPropertyIdentifier<T>(Expression<Func<T, object>> expr)
    {
        return new PropertyIdentifier(typeof(T), GetMemberName(expr));
    }



    /// <summary>
    /// Adds BrowsableAttribute(false) to each named member through an attribute callback, which
    /// applies to the type the callback is registered for.
    /// </summary>
    public static void BrowsableFalse(AttributeCallbackBuilder callbackBuilder, List<string> memberNames)
    {
        foreach (var member in memberNames)
        {
            callbackBuilder.AddCustomAttributes(member, new System.ComponentModel.BrowsableAttribute(false));
        }
    }
    #endregion
    #region ** private methods

    #region ** description processing

    /// <summary>
    /// Recursively parse the summary info for a member:
    ///     * Concatenate the text pieces.
    ///     * Replace the cref=... token by the last name
    /// </summary>
    private static string ParseDescription(XElement member)
    {
        // Stays null when there is no summary or it has no text, which AddDescriptions treats as
        // "skip this member".
        string description = null;
        // Only the first summary under the member element is used.
        var summary = member.Descendants("summary").FirstOrDefault();
        if (summary != null)
        {
            // DescendantNodes also reaches text nested inside child elements, so text in inline
            // tags is still collected, in document order.
            var sumods = summary.DescendantNodes();
            if (sumods != null)
            {
                foreach (var sumod in sumods)
                {
                    // Plain text is appended as it is; whitespace is collapsed later by the
                    // caller.
                    if (sumod.NodeType == System.Xml.XmlNodeType.Text)
                    {
                        description += sumod.ToString();
                    }
                    else
                    {
                        // For a non-text node, keeps the text between the last '.' and the last
                        // '"' of its markup. For example, <see cref="T:Ns.Grid" /> becomes "Grid".
                        // Nodes without both characters in that order add nothing.
                        string name = sumod.ToString();
                        var point = name.LastIndexOf('.');
                        var quote = name.LastIndexOf('"');
                        if (point != -1 && quote > point)
                        {
                            description += name.Substring(point + 1, quote - point - 1);
                        }
                    }
                }
            }
        }
        return description;
    }

    /// <summary>
    /// Uses the assembly running this code as the design assembly.
    /// </summary>
    internal static void AddDescriptions(AttributeTableBuilder b)
    {
        AddDescriptions(Assembly.GetExecutingAssembly(), b);
    }

    /// <summary>
    /// Reads the design assembly's embedded XML documentation and adds a DescriptionAttribute to
    /// each public FrameworkElement class, and each of its declared public properties, whose
    /// summary it finds. Existing descriptions are left alone.
    /// </summary>
    internal static void AddDescriptions(Assembly designAssembly, AttributeTableBuilder b)
    {
        string designName = designAssembly.GetName().Name;

        // The control assembly name is the design assembly name cut at the first suffix found,
        // trying ".VisualStudio", then ".Expression", then ".Design". For example,
        // "Ns.Grid.Design" gives "Ns.Grid".
        int index = -1;
        index = designName.IndexOf(".VisualStudio");
        if (index < 0) index = designName.IndexOf(".Expression");
        if (index < 0) index = designName.IndexOf(".Design");
        // No suffix, or a suffix at position 0, leaves no control name, so nothing is added.
        if (index <= 0) return;

        string controlAssemblyName = designName.Substring(0, index);
        // First() throws when no referenced assembly name contains the control name; the
        // AttributeTable getter discards that exception.
        var cref = (from a in designAssembly.GetReferencedAssemblies() where a.Name.Contains(controlAssemblyName) select a).First();
        // Appended to each documented type name so Type.GetType resolves it from the control
        // assembly rather than only the calling one.
        string qualification = ", " + cref.ToString();


        Stream xmlStream = null;
        if (xmlStream == null)
        {
            // Takes the first embedded resource ending in ".xml" whose name does not contain
            // ".jp.", so the order of manifest resources decides between several candidates.
            foreach (var str in designAssembly.GetManifestResourceNames())
            {
                if (str.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) && str.IndexOf(".jp.", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    xmlStream = designAssembly.GetManifestResourceStream(str);
                    break;
                }
            }
        }

        // Loading fails with an exception when no resource matched, and the getter discards it.
        var doc = XDocument.Load(new StreamReader(xmlStream));

        foreach (var element in doc.Descendants("member"))
        {
            // Member names follow the documentation ID format: "T:" for types and "P:" for
            // properties; other prefixes are ignored.
            string name = (string)element.Attribute("name");
            bool type = name.StartsWith("T:", StringComparison.OrdinalIgnoreCase);

            if (type || name.StartsWith("P:", StringComparison.OrdinalIgnoreCase))
            {
                // For a type entry this stays at the string length; for a property it becomes the
                // index of the dot before the property name.
                int index2 = name.Length;

                string controlName;
                if (type)
                {
                    // skip T:
                    controlName = name.Substring(2);
                }
                else
                {
                    // we can't add desc to function lib func. no toolbox item for them.
                    if (name.Contains("(")) continue;

                    // skip P:
                    index2 = name.LastIndexOf('.');
                    // For example, "P:Ns.Grid.Rows" gives the type name "Ns.Grid" here and the
                    // property "Rows" further down.
                    controlName = name.Substring(2, index2 - 2);
                }

                controlName += (qualification);

                // Returns null for names it cannot resolve. This includes nested types, whose IDs
                // use '.' where reflection expects '+', and those entries are skipped.
                var controlType = Type.GetType(controlName);
                if (controlType != null)
                {
                    // Only public, non-abstract-checked class types derived from FrameworkElement
                    // get descriptions, matching the toolbox controls.
                    if (controlType.IsPublic && controlType.IsClass && controlType.IsSubclassOf(typeof(FrameworkElement)))
                    {
                        string description = ParseDescription(element);
                        if (description == null) continue;
                        description = description.Trim();
                        // Collapses runs of spaces, tabs and line breaks to a single space, e.g.
                        // "Gets\n   the  value" becomes "Gets the value".
                        description = String.Join(" ", description.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));

                        if (type)
                        {
                            // An attribute declared in code takes precedence over the XML text.
                            if (!HasDescriptionAttribute(controlType))
                            {
                                b.AddCustomAttributes(controlType, new System.ComponentModel.DescriptionAttribute(description));
                            }
                        }
                        else
                        {
                            string property = name.Substring(index2 + 1);

                            #region allready has Description

                            // Only properties declared on this exact type are found, so inherited
                            // properties documented under a base type are attributed to that base
                            // type instead.
                            var pi = controlType.GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

                            if (pi != null && !HasDescriptionAttribute(pi))
                            {
                                b.AddCustomAttributes(controlType, property,
                                                      new System.ComponentModel.DescriptionAttribute(description));
                            }

                            #endregion
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Returns a new empty list regardless of the argument.
    /// </summary>
    static List<string> GetPossibleXmlLocations(string rtAsmName)
    {
        List<string> res = new List<string>();
        return res;
    }

    /// <summary>
    /// Looks only at attributes declared directly on the type, not inherited ones. Any attribute
    /// whose full type name contains "DescriptionAttribute" counts, not only
    /// System.ComponentModel.DescriptionAttribute.
    /// </summary>
    static bool HasDescriptionAttribute(Type type)
    {
        var attrs = type.GetCustomAttributes(false);
        foreach (var attr in attrs)
        {
            if (attr.GetType().FullName.Contains("DescriptionAttribute"))
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Same substring rule as the Type overload, applied to the property's own attributes.
    /// </summary>
    static bool HasDescriptionAttribute(PropertyInfo pi)
    {
        var attrs = pi.GetCustomAttributes(false);
        foreach (var attr in attrs)
        {
            if (attr.GetType().FullName.Contains("DescriptionAttribute"))
            {

                return true;
            }
        }


        return false;
    }

    #endregion

    #endregion

    /// <summary>
    /// Registers TInitializer directly as a feature of TControl on the current Builder. It is not
    /// wrapped, so the connector below does not run it.
    /// </summary>
    protected void AddDefaultInitializer<TControl, TInitializer>() where TInitializer : DefaultInitializer, new()
    {
        DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(typeof(TControl), Builder, null, false/*wrap*/);
    }

    #region ** internal new fix

    /// <summary>
    /// Same registration for callers that hold their own builder instead of an instance of this
    /// class.
    /// </summary>
    internal static void AddDefaultInitializer<TControl, TInitializer>(AttributeTableBuilder builder) where TInitializer : DefaultInitializer, new()
    {
        DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(typeof(TControl), builder, null, false/*wrap*/);
    }

    /// <summary>
    /// No control type is needed; the callback builder applies the feature to the type it belongs
    /// to.
    /// </summary>
    internal static void AddDefaultInitializer<TInitializer>(AttributeCallbackBuilder callbackBuilder) where TInitializer : DefaultInitializer, new()
    {
        DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(null, null, callbackBuilder, false/*wrap*/);
    }

    /// <summary>
    /// Holds the shared registration routine and the optional wrapper path, in which a connector
    /// runs initializers when model items are added.
    /// </summary>
    private static class DefaultInitializerWrapperImpl
    {
        #region ** internal new fix

        /// <summary>
        /// When both builders are given, callbackBuilder wins and controlType is ignored.
        /// </summary>
        public static void DefaultInitializer<TInitializer>(Type controlType, AttributeTableBuilder builder, AttributeCallbackBuilder callbackBuilder, bool wrap) where TInitializer : DefaultInitializer, new()
        {
            // Without any builder there is nowhere to register the attribute.
            if (builder == null && callbackBuilder == null) return;
            // The table builder needs a control type to attach the attribute to.
            if (callbackBuilder == null && controlType == null) return;

            Attribute attr;

            if (wrap)
            {
                // The wrapper's base carries a FeatureConnector attribute, so registering the
                // wrapper also activates DefaultInitializerWrapperConnector.
                var type = typeof(DefaultInitializerWrapperProvider<>).MakeGenericType(typeof(TInitializer));
                attr = new FeatureAttribute(type);
            }
            else
            {
                attr = new FeatureAttribute(typeof(TInitializer));
            }

            if (callbackBuilder != null)
            {
                callbackBuilder.AddCustomAttributes(attr);
            }
            else
            {
                builder.AddCustomAttributes(controlType, attr);
            }
        }

        /// <summary>
        /// Listens to model changes in the editing context and runs wrapped initializers on newly
        /// added items.
        /// </summary>
        public class DefaultInitializerWrapperConnector : FeatureConnector<DefaultInitializerWrapperProviderBase>
        {
            public DefaultInitializerWrapperConnector(FeatureManager manager)
                : base(manager)
            {
                // Without a ModelService no handler is attached, and wrapped initializers never
                // run.
                var service = manager.Context.Services.GetService<ModelService>();
                if (service != null)
                {
                    service.ModelChanged += service_ModelChanged;
                }
            }

            /// <summary>
            /// Each added item with a view is initialized directly.
            /// </summary>
            void service_ModelChanged(object sender, ModelChangedEventArgs e)
            {
                if (e.ItemsAdded != null)
                {
                    foreach (var item in e.ItemsAdded)
                    {
                        if (item.View == null)
                        {
                            // An added item without a view is handled only when its source is a
                            // collection holding exactly one item, and that single item is
                            // initialized instead.
                            if (item.Source != null && item.Source.IsCollection && item.Source.Collection != null && item.Source.Collection.Count == 1)
                            {
                                InitModelItem(item.Source.Collection[0]);
                            }
                        }
                        else
                        {
                            InitModelItem(item);
                        }
                    }
                }
            }

            /// <summary>
            /// Runs every wrapped initializer registered on the item's type; other feature
            /// attributes are skipped.
            /// </summary>
            private void InitModelItem(ModelItem item)
            {
                var attrs = item.GetAttributes(typeof(FeatureAttribute));
                if (attrs != null)
                {
                    foreach (FeatureAttribute attr in attrs)
                    {
                        if (typeof(DefaultInitializerWrapperProviderBase).IsAssignableFrom(attr.FeatureProviderType))
                        {
                            // A new provider instance per item and per attribute; it keeps no
                            // state between calls.
                            var provider = (DefaultInitializerWrapperProviderBase)Activator.CreateInstance(attr.FeatureProviderType);
                            provider.InitializeDefaults(item, item.Context);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ties every wrapped provider to the connector above, so providers are run from the
        /// model-changed handler.
        /// </summary>
        [FeatureConnector(typeof(DefaultInitializerWrapperConnector))]
        public abstract class DefaultInitializerWrapperProviderBase : FeatureProvider
        {
            public abstract void InitializeDefaults(ModelItem item, EditingContext context);
        }

        public class DefaultInitializerWrapperProvider<TInitializer> : DefaultInitializerWrapperProviderBase where TInitializer : DefaultInitializer, new()
        {
            public override void InitializeDefaults(ModelItem item, EditingContext context)
            {
                // Creates a fresh TInitializer for each call and passes the item and context
                // straight through.
                var initializer = new TInitializer();
                initializer.InitializeDefaults(item, context);
            }
        }

        #endregion
    }
    #endregion
}

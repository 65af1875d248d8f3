/*
 * Base class for design-time attribute tables. The AttributeTable getter creates a new
 * AttributeTableBuilder and fills it with Description attributes read from an embedded XML
 * documentation resource. It then runs the subclass's AttributeTableHook and returns the finished
 * table. The protected template helpers all go through Common, which attaches the nag and About
 * features, and then add toolbox category and visibility attributes that depend on whether the
 * host is devenv.exe. Builder is assigned only in that getter, so the helpers depend on being
 * called after it, as AttributeTableHook is.
 */
#define TRACE

using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using System.Collections.Generic;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Windows.Design.Services;

using System.Windows;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;

using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;

/// <summary>
/// Expression covers any host process whose main module is not devenv.exe.
/// </summary>
internal enum HostType { Expression, VisualStudio }
public abstract class ProvideAttributeTableBase : IProvideAttributeTable
{
	/// <summary>
	/// Evaluated once, when the type is first used, from the current process's main module name.
	/// </summary>
	private static HostType HostType = Process.GetCurrentProcess().MainModule.ModuleName == "devenv.exe" ? HostType.VisualStudio : HostType.Expression;
	/// <summary>
	/// Cache for IsVS2012OrGreater; it stays null when there is no AppDomainManager, so the check
	/// is repeated on each read in that case.
	/// </summary>
	private static Boolean? _isVS2012OrGreater = null;

	#region Main Method

		/// <summary>
		/// Each read builds a new builder and reruns the hook. A failure while loading descriptions
		/// is swallowed, so a missing or malformed XML resource still yields a table; exceptions
		/// from the hook propagate.
		/// </summary>
		public AttributeTable AttributeTable
		{
			get
			{
				try
				{
					Builder = new AttributeTableBuilder();
					AddDescriptions(GetType().Assembly, Builder);
				}
				catch (Exception) { }
				try
				{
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
		/// Runs after the descriptions are already in Builder.
		/// </summary>
		protected abstract void AttributeTableHook();

		/// <summary>
		/// Null until the AttributeTable getter first runs.
		/// </summary>
		protected AttributeTableBuilder Builder { get; private set; }

		/// <summary>
		/// True only when the AppDomain's manager type is named ProcessAppDomainManager; with no
		/// manager it returns false and caches nothing.
		/// </summary>
		protected static bool IsVS2012OrGreater
		{
			get
			{
				if (_isVS2012OrGreater == null)
				{
					AppDomainManager domainManager = AppDomain.CurrentDomain.DomainManager;
					if (domainManager != null)
					{
						string name = domainManager.GetType().Name;
						_isVS2012OrGreater = String.CompareOrdinal(name, "ProcessAppDomainManager") == 0;
					}
				}

				return (_isVS2012OrGreater == null) ? false : _isVS2012OrGreater.Value;
			}
		}

		protected void AddCustomAttributes<T>(params Attribute[] attributes)
		{
			Builder.AddCustomAttributes(typeof(T), attributes);
		}

		/// <summary>
		/// The expression is only inspected for a member name, e.g. x =&gt; x.Header yields
		/// "Header"; it is never compiled or run.
		/// </summary>
		protected void AddCustomAttributes<T>(Expression<Func<T, Object>> expr, params Attribute[] attributes)
		{
			Builder.AddCustomAttributes(typeof(T), GetMemberName<T>(expr), attributes);
		}

	#endregion

	#region Templates

	/// <summary>
	/// Always adds the nag feature. The About menu feature goes on the first type, starting from
	/// type itself and walking up, whose assembly carries C1ProductInfoAttribute.
	/// </summary>
	private void Common(Type type, bool? addAboutContextMenuItem = null)
	{
		Builder.AddCustomAttributes(type, new FeatureAttribute(typeof(NagProvider)));

		// With no explicit choice, About is needed only if no ancestor is a non-abstract type from
		// an assembly whose name starts with "C1."; e.g. a class deriving from a concrete C1.
		// control gets none.
		bool needAbout = addAboutContextMenuItem ?? 
			!GetBaseTypes(type).Any(t => t.Assembly.GetName().Name.StartsWith("C1.") && !t.IsAbstract);

		if (needAbout)
		foreach (var t in GetBaseTypes(type, true))
		{
			// The break ensures at most one type in the chain receives the About feature.
			if (IsC1Assembly(t.Assembly))
			{
				Builder.AddCustomAttributes(t, new FeatureAttribute(typeof(AboutContextMenuProvider)));
				break;
			}
		}
	}

	/// <summary>
	/// Matches by attribute class name only, so any attribute named C1ProductInfoAttribute counts,
	/// whatever its namespace.
	/// </summary>
	private static Boolean IsC1Assembly(Assembly asm)
	{
		foreach (Attribute att in asm.GetCustomAttributes(false))
		{
			if (att.GetType().Name == "C1ProductInfoAttribute")
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Lazily yields type (when includeSelf is set) and then each base type up to and including
	/// Object.
	/// </summary>
	private static IEnumerable<Type> GetBaseTypes(Type type, Boolean includeSelf = false)
	{
		if (includeSelf)
			yield return type;

		while ((type = type.BaseType) != null)
			yield return type;
	}

	protected void Common<T>() where T : FrameworkElement
	{
		Common(typeof(T));
	}

	/// <summary>
	/// Puts the control in the top-level VelteNor toolbox category and makes it toolbox-visible in
	/// every host.
	/// </summary>
	protected void Main<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
	{
		Common(typeof(T), addAboutContextMenuItem);
		AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor", true));
		AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
	}

	protected void Basic<T>() where T : FrameworkElement
	{
		Common(typeof(T));
		AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Basic Controls", false));
		AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
	}

	/// <summary>
	/// Same category as Basic outside Visual Studio. Under devenv.exe, the control is hidden from
	/// the toolbox instead.
	/// </summary>
	protected void BasicBlendOnly<T>() where T : FrameworkElement
	{
		Common(typeof(T));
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

	protected void Panel<T>() where T : FrameworkElement
	{
		Common(typeof(T));
		AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Panels", false));
		AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
	}

	/// <summary>
	/// Outside Visual Studio, parts appear under VelteNor/Control Parts; under devenv.exe they are
	/// hidden.
	/// </summary>
	private void Part(Type type, bool? addAboutContextMenuItem = null)
	{
		Common(type, addAboutContextMenuItem);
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

	protected void PartGeneric(Type type)
	{
		// These asserts are compiled in because TRACE is defined at the top of this file.
		Trace.Assert(type.IsGenericType);
		Trace.Assert(typeof(FrameworkElement).IsAssignableFrom(type));
		Part(type);
	}

	protected void Part<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
	{
		Part(typeof(T), addAboutContextMenuItem);
	}

	/// <summary>
	/// Gets the nag and About features but is never shown in the toolbox.
	/// </summary>
	protected void NoBrowsable<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
	{
		Common(typeof(T), addAboutContextMenuItem);
		AddCustomAttributes<T>(ToolboxBrowsableAttribute.No);
	}

	/// <summary>
	/// A drop is accepted only while the content control's Content is unset, so an existing content
	/// is never replaced by parenting.
	/// </summary>
	public class ContentControlParentAdapter : ParentAdapter
	{
		public override bool CanParent(ModelItem parent, Type childType)
		{
			return typeof(ContentControl).IsAssignableFrom(parent.ItemType) && (!parent.Content.IsSet);
		}
		public override void Parent(ModelItem newParent, ModelItem child)
		{
			if (newParent != null && child != null && !newParent.Content.IsSet)
			{
				// Alignment and margin are cleared before assignment, so the child uses its
				// default layout inside the content slot.
				child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.HorizontalAlignment)].ClearValue();
				child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.VerticalAlignment)].ClearValue();
				child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.Margin)].ClearValue();
				newParent.Content.SetValue(child);
			}
		}
		public override void RemoveParent(ModelItem currentParent, ModelItem newParent, ModelItem child)
		{
			if (currentParent != null)
			{
				// Clears Content without checking which child is leaving, since a content control
				// holds a single child.
				currentParent.Content.ClearValue();
			}
		}
	}

	/// <summary>
	/// Subclasses say which child types count as items and how to find the selected item. Accepted
	/// children are appended to the items collection.
	/// </summary>
	public abstract class ItemsControlParentAdapter<TItemsControl> : ParentAdapter where TItemsControl : ItemsControl
	{
		public override bool CanParent(ModelItem parent, Type childType)
		{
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
				newParent.Content.Collection.Add(child);
			}
		}
		public override void RemoveParent(ModelItem currentParent, ModelItem newParent, ModelItem child)
		{
			if (currentParent != null && child != null)
			{
				currentParent.Content.Collection.Remove(child);
			}
		}
		/// <summary>
		/// An item-type child stays on the items control. Any other child is redirected to the
		/// model item whose live value equals the control's selected item. For example, dropping a
		/// button while the second item is selected targets that item. When there is no match, the
		/// base behaviour decides.
		/// </summary>
		public override ModelItem RedirectParent(ModelItem parent, Type childType)
		{
			if (typeof(TItemsControl).IsAssignableFrom(parent.ItemType))
			{
				if (IsItemAssignableFrom(childType))
				{
					return parent;
				}
				else if (parent.Content.Collection.Count > 0)
				{
					// The live control instance is needed to ask which item is currently selected.
					TItemsControl itemsControl = (TItemsControl)parent.GetCurrentValue();
					object selectedItem = FindSelectedItem(itemsControl);
					if (selectedItem != null)
					{
						ModelItem selectedModelItem = null;
						foreach (ModelItem item in parent.Content.Collection)
						{
							if (item.GetCurrentValue().Equals(selectedItem))
							{
								selectedModelItem = item;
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
			return base.RedirectParent(parent, childType);
		}
		protected abstract object FindSelectedItem(TItemsControl itemControl);
		protected abstract bool IsItemAssignableFrom(Type childType);
	}

	public abstract class ItemsControlParentAdapter<TItemsControl, TItem> : ItemsControlParentAdapter<TItemsControl> where TItemsControl : ItemsControl
	{
		protected override bool IsItemAssignableFrom(Type childType)
		{
			return typeof(TItem).IsAssignableFrom(childType);
		}
	}

	/// <summary>
	/// Refuses to put an item inside another item when both are TItem types; all other cases follow
	/// the content-control rule.
	/// </summary>
	public class ItemParentAdapter<TItem> : ContentControlParentAdapter
	{
		public override bool CanParent(ModelItem parent, Type childType)
		{
			if (typeof(TItem).IsAssignableFrom(parent.ItemType) && typeof(TItem).IsAssignableFrom(childType))
			{
				return false;
			}
			return base.CanParent(parent, childType);
		}
	}

	#endregion

	#region 工具methods

		/// <summary>
		/// Boxing a value-type property to object wraps the access in a Convert node. For example,
		/// x =&gt; x.HorizontalAlignment has a UnaryExpression body whose operand is the member
		/// access. Any other lambda shape throws InvalidCastException.
		/// </summary>
		public static string GetMemberName<T>(Expression<Func<T, object>> expr)
		{
			System.Linq.Expressions.Expression body = expr.Body;
			MemberExpression memberExpression = body as MemberExpression;
			if (memberExpression == null)
			{
				memberExpression = (MemberExpression)((UnaryExpression)body).Operand;
			}
			return memberExpression.Member.Name;
		}

		protected static PropertyIdentifier GetPropertyIdentifier<T>(Expression<Func<T, Object>> expr)
		{
			return new PropertyIdentifier(typeof(T), GetMemberName<T>(expr));
		}

		/// <summary>
		/// Hides each named member from the property grid through the callback builder.
		/// </summary>
		public static void BrowsableFalse(AttributeCallbackBuilder callbackBuilder, List<string> memberNames)
		{
			foreach (var memberName in memberNames)
			{
				callbackBuilder.AddCustomAttributes(memberName, new BrowsableAttribute(false));
			}
		}

	#endregion

	#region Descriptions

		/// <summary>
		/// Concatenates the text nodes of the first summary element. Any other node is reduced to
		/// the text between its last '.' and last '"', e.g. &lt;see cref="T:Ns.Tile"/&gt; becomes
		/// Tile. DescendantNodes also yields text nested in child elements, so that text is
		/// appended after its element. Returns null when there is no summary.
		/// </summary>
		private static string ParseDescription(XElement member)
		{
			string buf = null;
			XElement summary = member.Descendants("summary").FirstOrDefault();
			if (summary != null)
			{
				var nodes = summary.DescendantNodes();
				if (nodes != null)
				{
					foreach (var node in nodes)
					{
						if (node.NodeType == XmlNodeType.Text)
						{
							buf += node.ToString();
						}
						else
						{
							// assuming we only have <see cref="..."/> in description, strip tags
							var prefix = node.ToString();
							// When no quote follows the last dot, including when both are missing
							// (-1), the node adds nothing.
							var from = prefix.LastIndexOf('.');
							var to = prefix.LastIndexOf('"');
							if (to > from)
							{
								buf += prefix.Substring(from+1, to-from-1);
							}
						}
					}
				}
			}
			return buf;
		}

		internal static void AddDescriptions(AttributeTableBuilder b)
		{
			AddDescriptions(Assembly.GetExecutingAssembly(), b);
		}

		/// <summary>
		/// Derives the control assembly name by cutting the design assembly name at .VisualStudio,
		/// then .Expression, then .Design, e.g. "X.Tile.Design" gives "X.Tile". It reads
		/// descriptions for public FrameworkElement classes and their properties from the XML, and
		/// adds one only where none is declared.
		/// </summary>
		internal static void AddDescriptions(Assembly designAssembly, AttributeTableBuilder b)
		{
			string assemblyName = designAssembly.GetName().Name;
			int assemblyNameIndex = -1;
			assemblyNameIndex = assemblyName.IndexOf(".VisualStudio");
			if (assemblyNameIndex < 0)
			{
				assemblyNameIndex = assemblyName.IndexOf(".Expression");
			}
			if (assemblyNameIndex < 0)
			{
				assemblyNameIndex = assemblyName.IndexOf(".Design");
			}
			// "<= 0" also rejects a suffix found at index 0, which would leave an empty control
			// name.
			if (assemblyNameIndex <= 0)
			{
				return;
			}
			string controlAssemblyName = assemblyName.Substring(0, assemblyNameIndex);
			// The first referenced assembly whose name contains that prefix. First throws when
			// there is none, which the AttributeTable getter swallows.
			AssemblyName controlAssemblyFullName = designAssembly.GetReferencedAssemblies().First(a => a.Name.Contains(controlAssemblyName));
			string name = controlAssemblyFullName.Name;
			// Appended to each type name so that Type.GetType loads the type from the control
			// assembly.
			string assemblyQualifier = ", " + controlAssemblyFullName.ToString();
			Stream stream = null;

			if (stream == null)
			{
				// Takes the first embedded resource ending in .xml that lacks ".jp." in its name.
				// If there is none, stream stays null and the load below throws.
				foreach (var resourceName in designAssembly.GetManifestResourceNames())
				{
					if (resourceName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) && resourceName.IndexOf(".jp.", StringComparison.OrdinalIgnoreCase) < 0)//找到任意的那个xml
					{
						stream = designAssembly.GetManifestResourceStream(resourceName);
						break;
					}
				}
			}

			XDocument xDocument = XDocument.Load(new StreamReader(stream));
			// Only type (T:) and property (P:) documentation IDs are used, such as
			// "P:Ns.Tile.Header".
			foreach (XElement xElement in xDocument.Descendants("member"))
			{
				string memberName = (string)xElement.Attribute("name");
				bool isType = memberName.StartsWith("T:", StringComparison.OrdinalIgnoreCase);
				if ((isType || memberName.StartsWith("P:", StringComparison.OrdinalIgnoreCase)))
				{
					int length = memberName.Length;
					string typeName;//要查找的类的名字
					if (isType)
					{
						typeName = memberName.Substring(2);
						// Every "Silverlight" in the name becomes "WPF" before lookup, e.g.
						// "Ns.Silverlight.Tile" becomes "Ns.WPF.Tile".
						typeName = typeName.Replace("Silverlight", "WPF");
					}
					else
					{
						// Indexed properties carry a parameter list in parentheses and are
						// skipped.
						if (memberName.Contains("("))
						{
							continue;
						}
						// For "P:Ns.Tile.Header", the last dot splits it into type "Ns.Tile" and
						// property "Header".
						length = memberName.LastIndexOf('.');
						typeName = memberName.Substring(2, length - 2);
						typeName = typeName.Replace("Silverlight", "WPF");
					}
					typeName += assemblyQualifier;
					Type type = Type.GetType(typeName);
					// Names that do not resolve give null and are skipped, as are non-public
					// types, non-classes and types not derived from FrameworkElement.
					if (type != null 
						&& type.IsPublic 
						&& type.IsClass 
						&& type.IsSubclassOf(typeof(FrameworkElement))
						)
					{
						string description = ParseDescription(xElement);
						if (description == null)
						{
							continue;
						}
						description = description.Trim();
						// Collapses whitespace runs to single spaces, e.g. "Gets\n   the header"
						// becomes "Gets the header".
						description = string.Join(" ", description.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
						if (isType)
						{
							if (!HasDescriptionAttribute(type))
							{
								b.AddCustomAttributes(type, new DescriptionAttribute(description));
							}
						}
						else
						{
							string propertyName = memberName.Substring(length + 1);
							// DeclaredOnly means an inherited property is described only through
							// its declaring type's own entry.
							PropertyInfo pi = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
							if (pi != null && !HasDescriptionAttribute(pi))
							{
								b.AddCustomAttributes(type, propertyName, new DescriptionAttribute(description));
							}
						}
					}
				}
			}
		}

		private static List<string> GetPossibleXmlLocations()
		{
			return new List<string>();
		}

		private static Boolean HasDescriptionAttribute(Type type)
		{
			// Only a DescriptionAttribute declared directly on the type counts; inherit is false.
			object[] customAttributes = type.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (customAttributes.Length > 0)
				return true;
			return false;
		}

		private static Boolean HasDescriptionAttribute(PropertyInfo pi)
		{
			object[] customAttributes = pi.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (customAttributes.Length > 0)
				return true;
			return false;
		}

	#endregion

	#region DefaultInitializer

		/// <summary>
		/// An initializer can be attached directly as a FeatureAttribute on the control. It can
		/// also be wrapped in a provider, which the connector runs on items added to the model.
		/// </summary>
		private static class DefaultInitializerWrapperImpl
		{
			public class DefaultInitializerWrapperConnector : FeatureConnector<DefaultInitializerWrapperProviderBase>
			{
				/// <summary>
				/// Subscribes to ModelChanged for as long as the connector lives; with no
				/// ModelService, nothing is hooked.
				/// </summary>
				public DefaultInitializerWrapperConnector(FeatureManager manager) : base(manager)
				{
					ModelService service = manager.Context.Services.GetService<ModelService>();
					if (service != null)
					{
						service.ModelChanged += new EventHandler<ModelChangedEventArgs>(service_ModelChanged);
					}
				}

				/// <summary>
				/// An added item with a view is initialized itself. For a view-less item whose
				/// source is a collection holding exactly one element, that element is initialized
				/// instead; other counts are ignored.
				/// </summary>
				private void service_ModelChanged(object sender, ModelChangedEventArgs e)
				{
					if (e.ItemsAdded != null)
					{
						foreach (ModelItem item in e.ItemsAdded)
						{
							if (item.View == null)
							{
								if (item.Source != null && item.Source.IsCollection)
								{
									if (item.Source.Collection != null)
									{
										if (item.Source.Collection.Count == 1)
										{
											InitModelItem(item.Source.Collection[0]);
										}
									}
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
				/// Creates a fresh provider for each matching FeatureAttribute and runs it, so an
				/// item with two wrapper attributes gets both initializers.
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
								DefaultInitializerWrapperProviderBase provider = (DefaultInitializerWrapperProviderBase)Activator.CreateInstance(attr.FeatureProviderType);
								provider.InitializeDefaults(item, item.Context);
							}
						}
					}
				}
			}

			/// <summary>
			/// Binds every wrapper provider to the connector above.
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
					TInitializer defaultInitializer = Activator.CreateInstance<TInitializer>();
					defaultInitializer.InitializeDefaults(item, context);
				}
			}

			/// <summary>
			/// callbackBuilder takes priority and needs no controlType; builder is used only with a
			/// non-null controlType. Returns without adding anything when neither target is usable.
			/// </summary>
			public static void DefaultInitializer<TInitializer>(Type controlType, AttributeTableBuilder builder, AttributeCallbackBuilder callbackBuilder, bool wrap) where TInitializer : DefaultInitializer, new()
			{
				if (builder == null && callbackBuilder == null)
				{
					return;
				}

				if (callbackBuilder == null && controlType == null)
				{
					return;
				}

				Attribute attribute;
				if (wrap)
				{
					// For example, TInitializer = C1TileInitializer gives
					// DefaultInitializerWrapperProvider<C1TileInitializer>.
					Type providerType = typeof(DefaultInitializerWrapperProvider<>).MakeGenericType(new Type[] { typeof(TInitializer) });
					attribute = new FeatureAttribute(providerType);
				}
				else
				{
					attribute = new FeatureAttribute(typeof(TInitializer));
				}

				if (callbackBuilder != null)
				{
					callbackBuilder.AddCustomAttributes(attribute);
				}
				else
				{
					builder.AddCustomAttributes(controlType, attribute);
				}
			}
		}

		/// <summary>
		/// All three overloads pass wrap = false, so the initializer is attached directly as a
		/// feature and the ModelChanged connector is not involved.
		/// </summary>
		protected void AddDefaultInitializer<TControl, TInitializer>() where TInitializer : DefaultInitializer, new()
		{
			ProvideAttributeTableBase.DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(typeof(TControl), Builder, null, false);
		}

		internal static void AddDefaultInitializer<TControl, TInitializer>(AttributeTableBuilder builder) where TInitializer : DefaultInitializer, new()
		{
			ProvideAttributeTableBase.DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(typeof(TControl), builder, null, false);
		}

		internal static void AddDefaultInitializer<TInitializer>(AttributeCallbackBuilder callbackBuilder) where TInitializer : DefaultInitializer, new()
		{
			ProvideAttributeTableBase.DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(null, null, callbackBuilder, false);
		}
	#endregion
}

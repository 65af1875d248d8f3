/*
 * Builds the designer attribute table for the controls. The AttributeTable getter creates a fresh
 * builder, loads descriptions from an embedded XML documentation resource, runs the subclass's
 * AttributeTableHook and then creates the table. The hook uses Main, Basic, Panel, Part and the
 * other helpers, which write toolbox category, browsability and feature attributes into the shared
 * Builder, so they only work while that getter is running. Host detection from the process name
 * decides which toolbox visibility some helpers apply. The default-initializer section registers
 * initializer features, and its connector listens for model changes to run wrapped initializers on
 * newly added items.
 */
namespace FennoRa.Design
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Windows;
	using System.Windows.Controls;
	using Microsoft.Windows.Design;
	using Microsoft.Windows.Design.Context;
	using Microsoft.Windows.Design.Features;
	using Microsoft.Windows.Design.Interaction;
	using Microsoft.Windows.Design.Metadata;
	using Microsoft.Windows.Design.Model;
	using Microsoft.Windows.Design.Services;
	using System.Diagnostics;
	using System.Reflection;
	using System.Xml.Linq;
	using System.IO;
	using System.Xml;
	using System.ComponentModel;
	using IServiceProvider = System.IServiceProvider;

	public abstract partial class ProvideAttributeTableBase : IProvideAttributeTable
	{
		#region props

		protected abstract void AttributeTableHook();

		/// <summary>
		/// Each read builds a new table. An exception while loading descriptions is caught so the
		/// hook still runs, while an exception from the hook or CreateTable propagates to the
		/// caller.
		/// </summary>
		public AttributeTable AttributeTable
		{
			get
			{
				Exception outer = null;
				try
				{
					this.Builder = new AttributeTableBuilder();
					//调用内部的方法，给各个属性添加Description属性表单（从.xml文件中读取，包括国际英语）
					AddDescriptions(this.GetType().Assembly, this.Builder);
				}
                catch (Exception ex) { outer = ex; }

				try
				{
					//调用用户重写的方法
					AttributeTableHook();
					return this.Builder.CreateTable();
				}
				catch (Exception ex)
				{
					outer = ex;
					throw;
				}
			}
		}

		/// <summary>
		/// Assigned only in the AttributeTable getter; every helper below dereferences it, so they
		/// must be called from AttributeTableHook.
		/// </summary>
		protected AttributeTableBuilder Builder { get; private set; }

		/// <summary>
		/// Computed once per process: a main module named devenv.exe maps to VisualStudio, any
		/// other host process maps to Expression.
		/// </summary>
		private static HostType HostType = Process.GetCurrentProcess().MainModule.ModuleName == "devenv.exe" ?
			HostType.VisualStudio : HostType.Expression;

		// http://msdn.microsoft.com/en-us/library/bb166552.aspx
		private static bool? _isVS2012OrGreater = null;
		/// <summary>
		/// Once the domain manager is seen, the answer is cached. With no AppDomainManager nothing
		/// is cached and false is returned, so detection runs again on the next read.
		/// </summary>
		protected static bool IsVS2012OrGreater
		{
			get
			{
				if (!_isVS2012OrGreater.HasValue)
				{
					AppDomainManager manager = AppDomain.CurrentDomain.DomainManager;
					if (manager != null)
					{
						string managerName = manager.GetType().Name;
						_isVS2012OrGreater = (string.CompareOrdinal(managerName, "ProcessAppDomainManager") == 0);
					}
				}
                return _isVS2012OrGreater.HasValue ? _isVS2012OrGreater.Value : false;
			}
		}
		#endregion props

		#region protected methods for end user

		protected void AddCustomAttributes<T>(params Attribute[] attributes)
		{
			this.Builder.AddCustomAttributes(typeof(T), attributes);
		}
		/// <summary>
		/// Example: AddCustomAttributes&lt;Button&gt;(x =&gt; x.IsEnabled, attr) registers attr on
		/// the member named "IsEnabled" of Button.
		/// </summary>
		protected void AddCustomAttributes<T>(Expression<Func<T, object>> expr, params Attribute[] attributes)
		{
			this.Builder.AddCustomAttributes(typeof(T), GetMemberName(expr), attributes);
		}

		/// <summary>
		/// Every call adds the NagProvider feature. When no explicit choice is passed, the about
		/// menu is added unless some ancestor type is non-abstract and comes from an assembly named
		/// with the "C1." prefix. The menu is then attached to the first type in the chain,
		/// starting with the type itself, whose assembly carries the product attribute.
		/// </summary>
		private void Common(Type type, bool? addAboutContextMenuItem = null)
		{
			Builder.AddCustomAttributes(type, new FeatureAttribute(typeof(NagProvider)));

			bool b;
            if (addAboutContextMenuItem.HasValue) b = addAboutContextMenuItem.Value;
			else
			{
				// 控件本身不包含任何 C1.* 基类，且控件不能为抽象类
				b = !GetBaseTypes(type).Any(t => t.Assembly.GetName().Name.StartsWith("C1.") && !t.IsAbstract);
			}

			if (b)
			{
				// 控件包含 C1.* 基类
				foreach (var bt in GetBaseTypes(type, true))
				{
					if (IsC1Assembly(bt.Assembly))
					{
						Builder.AddCustomAttributes(bt, new FeatureAttribute(typeof(AboutContextMenuProvider)));
						break;
					}
				}
			}
		}

		/// <summary>
		/// The check uses the attribute's type name alone, so no reference to the assembly that
		/// declares it is needed.
		/// </summary>
		private static bool IsC1Assembly(Assembly asm)
		{
			foreach (Attribute attr in asm.GetCustomAttributes(false))
			{
				// 2013v2 程序集属性为“C1ProductInfoAttribute”  2013v1 程序集属性为“ProductInfoAttribute”
				if (attr.GetType().Name == "C1ProductInfoAttribute")
					return true;
			}
			return false;
		}

		/// <summary>
		/// Lazily walks up the inheritance chain. Example: for Derived : Base with includeSelf it
		/// yields Derived, Base, then object, because the loop condition is tested only after
		/// object has been yielded.
		/// </summary>
		private static IEnumerable<Type> GetBaseTypes(Type type, bool includeSelf = false)
		{
			if (includeSelf)
				yield return type;
			do
			{
				type = type.BaseType;
				if (type != null)
					yield return type;
			}
			while (type != null && type != typeof(object));
		}

		protected void Common<T>() where T : FrameworkElement
		{
			this.Common(typeof(T));
		}

		/// <summary>
		/// Like Basic but uses the top-level category, passes true as the category's second
		/// argument, and accepts an explicit about-menu choice.
		/// </summary>
		protected void Main<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
		{
			this.Common(typeof(T), addAboutContextMenuItem);
			this.AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor", true));
            this.AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
        }
		protected void Basic<T>() where T : FrameworkElement
		{
			this.Common(typeof(T));
			this.AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Basic Controls", false));
			this.AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
		}

		/// <summary>
		/// In Visual Studio the control is hidden from the toolbox; in the other host it is listed
		/// under Basic Controls.
		/// </summary>
		protected void BasicBlendOnly<T>() where T : FrameworkElement
		{
			this.Common(typeof(T));
			switch (HostType)
			{
				case HostType.VisualStudio: // only expose in blend mode
					this.AddCustomAttributes<T>(ToolboxBrowsableAttribute.No);
					break;
				case HostType.Expression:
					this.AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Basic Controls", false));
					this.AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
					break;
			}
		}
		protected void Panel<T>() where T : FrameworkElement
		{
			this.Common(typeof(T));
			this.AddCustomAttributes<T>(new ToolboxCategoryAttribute("VelteNor/Panels", false));
			this.AddCustomAttributes<T>(ToolboxBrowsableAttribute.Yes);
		}

		/// <summary>
		/// Control parts get the opposite visibility of Basic&lt;T&gt;: hidden in Visual Studio and
		/// listed under Control Parts elsewhere.
		/// </summary>
		private void Part(Type type, bool? addAboutContextMenuItem = null)
		{
			this.Common(type, addAboutContextMenuItem);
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
		/// Trace.Assert is evaluated in every build, not only debug builds, and execution continues
		/// after a failed check.
		/// </summary>
		protected void PartGeneric(Type type)
		{
			System.Diagnostics.Trace.Assert(type.IsGenericType);
			System.Diagnostics.Trace.Assert(typeof(FrameworkElement).IsAssignableFrom(type));
			this.Part(type);
		}

		protected void Part<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
		{
			this.Part(typeof(T), addAboutContextMenuItem);
		}

		protected void NoBrowsable<T>(bool? addAboutContextMenuItem = null) where T : FrameworkElement
		{
			this.Common(typeof(T), addAboutContextMenuItem);
			this.AddCustomAttributes<T>(ToolboxBrowsableAttribute.No);
		}
        #endregion protected methods for end user

        #region shared helpers
        /// <summary>
        /// Example: x =&gt; x.Margin is a MemberExpression, while x =&gt; x.HorizontalAlignment is
        /// wrapped in a Convert node because the enum is boxed to object; its operand is the member
        /// access. Any other shape throws InvalidCastException.
        /// </summary>
        public static string GetMemberName<T>(Expression<Func<T, object>> expr)
        {
            System.Linq.Expressions.Expression body = expr.Body;
            var me = body as MemberExpression;
            if (me == null)
            {
                // Boxing of enums (and other value types?) shows up as cast expression
                var ue = (UnaryExpression)body;
                me = (MemberExpression)ue.Operand;
            }
            return me.Member.Name;
        }

		protected static PropertyIdentifier GetPropertyIdentifier<T>(Expression<Func<T, object>> expr)
		{
			return new PropertyIdentifier(typeof(T), GetMemberName(expr));
		}

		/// <summary>
		/// Each listed member name gets Browsable(false) through the callback builder.
		/// </summary>
		public static void BrowsableFalse(AttributeCallbackBuilder callbackBuilder, List<string> memberNames)
		{
			foreach (string name in memberNames)
			{
				callbackBuilder.AddCustomAttributes(name, new BrowsableAttribute(false));
			}
		}
		#endregion shared helpers

		#region description
		/// <summary>
		/// 从Xml节点中解析属性的描述，包括了HTML解析
		/// </summary>
		private static string ParseDescription(XElement member)
		{
			string desc = null;
			// Only the first summary element is read; without one the result is null.
			XElement sum = member.Descendants("summary").FirstOrDefault();
			if (sum != null)
			{
				// DescendantNodes also yields text inside nested elements, so for <c>abc</c> the
				// element text is skipped (no quote) and its child text "abc" is appended.
				IEnumerable<XNode> nodes = sum.DescendantNodes();
				if (nodes != null)
				{
					foreach (XNode node in nodes)
					{
						if (node.NodeType == System.Xml.XmlNodeType.Text)
						{
							desc += node.ToString();
						}
						else
						{
							// INFO: try to keep most cross-refs somewhat readable without having node links and locked (see-also) cross-refs 
							string lower = node.ToString();
							int dot = lower.LastIndexOf('.');
							int quote = lower.LastIndexOf('"');
							// Only the text between the last dot and the last quote is kept;
							// nodes whose last quote does not follow the last dot are skipped.
							if (quote > dot)
							{
								// Example: <see cref="T:Ns.Grid"/> adds "Grid", the text between
								// the last dot and the closing quote.
								desc += lower.Substring(dot + 1, quote - dot - 1);
							}
						}
					}
				}
			}
			return desc;
		}

		#region internal

		/// <summary>
		/// Uses the assembly that contains this code as the design assembly.
		/// </summary>
		internal static void AddDescriptions(AttributeTableBuilder b)
		{
			AddDescriptions(Assembly.GetExecutingAssembly(), b);
		}

		internal static void AddDescriptions(Assembly designAssembly, AttributeTableBuilder b)
		{
			string designAssemblyName = designAssembly.GetName().Name;

			// get control assembly name
			int i = -1;
			// Example: a design assembly named "FennoRa.Compositions.Design" gives i at ".Design"
			// and control assembly "FennoRa.Compositions". A marker at index 0 or no marker ends
			// the method.
			i = designAssemblyName.IndexOf(".VisualStudio");
			if (i < 0)
				i = designAssemblyName.IndexOf(".Expression");
			if (i < 0)
				i = designAssemblyName.IndexOf(".Design");
			if (i <= 0)
				return;

			var controlAssemblyName = designAssemblyName.Substring(0, i); // FennoRa.Compositions

			// get namespace of the class - e.g. FennoRa.Compositions.C1InteractiveList, FennoRa.Compositions
			AssemblyName asmName = designAssembly.GetReferencedAssemblies().First(a => a.Name.Contains(controlAssemblyName));
			string nameSpace = asmName.Name;
			// The referenced assembly's full display name, prefixed with a comma, is appended to
			// each type name so that Type.GetType resolves it in that assembly.
			string nameSpaceAsm = ", " + asmName.ToString();

			Stream stream = null;

			//（一般用于Debug模式下，通过工程选项属性中，选择“资源中包含”指定好描述文件）
			// get XML stream from embedded stream
			foreach (string ms in designAssembly.GetManifestResourceNames())
			{

				// Takes the first .xml resource, in the order the assembly lists them, whose name
				// does not contain ".jp.".
				if (ms.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) && ms.IndexOf(".jp.", StringComparison.OrdinalIgnoreCase) < 0)
				{
					stream = designAssembly.GetManifestResourceStream(ms);
					break;
				}
			}

            //读取xme注释文件
            XDocument doc = XDocument.Load(new StreamReader(stream));

			foreach (var member in doc.Descendants("member"))
			{
				string name = (string)member.Attribute("name");

				// 类
				bool isClass = name.StartsWith("T:", StringComparison.OrdinalIgnoreCase);
				// Only type entries ("T:") and property entries ("P:") are handled; all other
				// documentation members are ignored.
				if (isClass || name.StartsWith("P:", StringComparison.OrdinalIgnoreCase)) // is member is a type or a property
				{
					int end = name.Length;
					string fullName;
					if (isClass)
					{
						fullName = name.Substring(2);
					}
					else
					{
						// Property entries with parameters, such as indexers, are skipped.
						if (name.Contains("(")) // 方法
							continue;         // methods

						end = name.LastIndexOf('.');
						// Example: "P:Ns.Grid.Rows" gives end at the last dot, type name "Ns.Grid"
						// and property name "Rows".
						fullName = name.Substring(2, end - 2);
					}
					fullName += nameSpaceAsm;   // make assembly qualified type name for better compatiblity
					Type type = Type.GetType(fullName);



					// Only public classes derived from FrameworkElement receive descriptions;
					// names that fail to resolve give null and are skipped.
					if (type != null && type.IsPublic && type.IsClass && type.IsSubclassOf(typeof(FrameworkElement)))
					{
						string description = ParseDescription(member);
						description = (description ?? string.Empty).Trim();
						// Runs of whitespace collapse to single spaces, e.g. "  Gets\n   the value
						// " becomes "Gets the value".
						description = string.Join(" ", description.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
						// 是控件属性 还是 控件本身
						if (isClass)
						{
                            // 控件描述属性并添加一个该控件描述的ComponentModel.Description属性
                            if (!HasDescriptionAttribute(type))
								b.AddCustomAttributes(type, new DescriptionAttribute(description));
						}
						else
						{
							string propertyName = name.Substring(end + 1);

                            // 当同名属性出现在基类和派生类的时候（如RenderTransformOrigin同时出现在基类UIElement和派生类Panel）
                            // 若只通过GetProperty 仅获取派生类BindingFlags.Public 的属性，否则会出现
                            // System.Reflection.AmbiguousMatchException: 找到当前属性的多个匹配项。
                            // 若添加DeclaredOnly ,那么基类的Public属性收集不到
                            var pi = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                            
							// An existing description attribute always wins; the XML text is added
							// only where none is declared.
							if (pi != null && !HasDescriptionAttribute(pi))
								b.AddCustomAttributes(type, propertyName, new DescriptionAttribute(description));
						}
					}
				}
			}
		}


		private static List<string> GetPossibleXmlLocations(string rtAsmName)
		{
			return new List<string>();
		}

		/// <summary>
		/// Any attribute whose full type name contains "DescriptionAttribute" counts, so custom
		/// description attribute types also block the XML text.
		/// </summary>
		private static bool HasDescriptionAttribute(Type type)
		{
			foreach (object attr in type.GetCustomAttributes(false))
			{
				if (attr.GetType().FullName.Contains("DescriptionAttribute"))
					return true;
			}
			return false;
		}

		private static bool HasDescriptionAttribute(PropertyInfo pi)
		{
			foreach (object attr in pi.GetCustomAttributes(false))
			{
				if (attr.GetType().FullName.Contains("DescriptionAttribute"))
					return true;
			}
			return false;
		}
		#endregion internal

		#endregion description

		#region default initializer

		protected void AddDefaultInitializer<TControl, TInitializer>()
			where TInitializer : DefaultInitializer, new()
		{
			DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(typeof(TControl), this.Builder, null, false);
		}

		internal static void AddDefaultInitializer<TControl, TInitializer>(AttributeTableBuilder builder)
			where TInitializer : DefaultInitializer, new()
		{
			DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(typeof(TControl), builder, null, false);
		}

		internal static void AddDefaultInitializer<TInitializer>(AttributeCallbackBuilder callbackBuilder)
			where TInitializer : DefaultInitializer, new()
		{
			DefaultInitializerWrapperImpl.DefaultInitializer<TInitializer>(null, null, callbackBuilder, false);
		}

        //自动处理在组件中附加上DefaultInitializer相关属性的功能
		private static class DefaultInitializerWrapperImpl
		{
			/// <summary>
			/// All three callers here pass wrap false, so the initializer type itself becomes the
			/// feature. When wrap is true, the wrapper provider is used so the connector can run
			/// the initializer on model changes.
			/// </summary>
			public static void DefaultInitializer<TInitializer>(Type controlType, AttributeTableBuilder builder, AttributeCallbackBuilder callbackBuilder, bool wrap) where TInitializer : DefaultInitializer, new()
			{
				// Nothing can be registered without a builder, and the table builder also needs a
				// control type.
				if (builder == null && callbackBuilder == null)
					return;

				if (callbackBuilder == null && controlType == null)
					return;

				Attribute a;
				if (wrap)
				{
					Type wrapperProviderType = typeof(DefaultInitializerWrapperProvider<>).MakeGenericType(typeof(TInitializer));
					a = new FeatureAttribute(wrapperProviderType);
				}
				else
				{
					a = new FeatureAttribute(typeof(TInitializer));
				}

				// The callback builder takes precedence when both builders are given.
				if (callbackBuilder != null)
					callbackBuilder.AddCustomAttributes(a);
				else
					builder.AddCustomAttributes(controlType, a);
			}

            /// <summary>
            /// 实现了自动处理附加的DefaultInitializer属性的功能
            /// </summary>
			public class DefaultInitializerWrapperConnector : FeatureConnector<DefaultInitializerWrapperProviderBase>
			{
				/// <summary>
				/// Subscribes to ModelChanged when the connector is created; with no ModelService
				/// no initialization happens.
				/// </summary>
				public DefaultInitializerWrapperConnector(FeatureManager manager)
					: base(manager)
				{
					var model = manager.Context.Services.GetService<ModelService>();
					if (model != null)
                        model.ModelChanged += service_ModelChanged;       //在modelChanged事件中执行指定的属性值的设置
				}

				private void service_ModelChanged(object sender, ModelChangedEventArgs e)
				{
					if (e.ItemsAdded != null)
					{
						foreach (var item in e.ItemsAdded)
						{
							if (item.View == null)
							{
								// An added item without a view is replaced by the single element
								// of its source collection, and only when that collection holds
								// exactly one item.
								if (item.Source != null && item.Source.IsCollection && item.Source.Collection != null && item.Source.Collection.Count == 1)
									InitModelItem(item.Source.Collection[0]);
							}
							else
								InitModelItem(item);
						}
					}
				}

				private void InitModelItem(ModelItem item)
				{
					// A new wrapper provider instance is created for each matching feature
					// attribute on each added item and runs its initializer once.
					var atts = item.GetAttributes(typeof(FeatureAttribute));
					if (atts != null)
					{
						foreach (FeatureAttribute a in atts)
						{
							if (typeof(DefaultInitializerWrapperProviderBase).IsAssignableFrom(a.FeatureProviderType)) // is wrapper implementation
							{
								DefaultInitializerWrapperProviderBase w = (DefaultInitializerWrapperProviderBase)Activator.CreateInstance(a.FeatureProviderType);
								w.InitializeDefaults(item, item.Context);
							}
						}
					}
				}
			}

			/// <summary>
			/// Ties every wrapper provider to the connector, so the connector is created when such
			/// a provider is in use.
			/// </summary>
			[FeatureConnector(typeof(DefaultInitializerWrapperConnector))]
			public abstract class DefaultInitializerWrapperProviderBase : FeatureProvider
			{
				public abstract void InitializeDefaults(ModelItem item, EditingContext context);
			}

			public class DefaultInitializerWrapperProvider<TInitializer> : DefaultInitializerWrapperProviderBase where TInitializer : DefaultInitializer, new()
			{
				/// <summary>
				/// Creates a fresh TInitializer on each call and hands it the item and editing
				/// context.
				/// </summary>
				public override void InitializeDefaults(ModelItem item, EditingContext context)
				{
					TInitializer initializer = new TInitializer();
					initializer.InitializeDefaults(item, context);
				}
			}

		}
		#endregion default initializer

	}
}

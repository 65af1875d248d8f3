/*
 * Reaches Visual Studio automation objects purely by reflection, and keeps the localization
 * bookkeeping built on top of them. DTE.Initialize loads the automation assemblies by name, and
 * then calls every wrapper struct's Initialize, which resolves types, properties, methods and
 * fields into static fields shared by all instances. It finally asks the designer's service
 * provider for the automation root object. Each wrapper instance holds just one untyped object and
 * forwards every member access through those cached reflection handles, so Initialize must have
 * returned true before any wrapper is used. Around this sit a culture list, rules choosing which
 * Windows Forms properties are offered, and classes pairing projects and referenced assemblies
 * with .resx files kept in a "C1LocalizedResources" project folder.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using C1.C1Preview.Localization;

namespace C1.C1Preview.Design.Localization
{
	#region LocaleEntry
	/// <summary>
	/// Pairs a culture with two caller-supplied integers; the constructor stores selectedCount as
	/// Id and resourceCount as Order unchanged.
	/// </summary>
	internal class LocaleEntry
	{
		public CultureInfo Culture;
		public int Id;
		public int Order;

		public LocaleEntry(CultureInfo ci, int selectedCount, int resourceCount)
		{
			Culture = ci;
			this.Id = selectedCount;
			this.Order = resourceCount;
		}

		/// <summary>
		/// A list control showing these entries displays the culture's display name; a null Culture
		/// throws here.
		/// </summary>
		public override string ToString()
		{
			return Culture.DisplayName;
		}
	}
	#endregion

	#region LocaleList
	internal class LocaleList : List<LocaleEntry>
	{
		/// <summary>
		/// Returns the first entry whose culture matches, or null when none does.
		/// </summary>
		public LocaleEntry FindEntry(CultureInfo ci)
		{
			int idx = IndexOfCulture(ci);
			if (idx != -1) return this[idx];
			return null;
		}

		/// <summary>
		/// CultureInfo does not overload ==, so this is a reference comparison: the same
		/// CultureInfo instance must be passed, and a separately created culture with the same name
		/// is not found.
		/// </summary>
		public int IndexOfCulture(CultureInfo ci)
		{
			for (int i = 0; i < Count; i++)
				if (this[i].Culture == ci)
					return i;
			return -1;
		}
	}
	#endregion

	#region PropertyFilter
	/// <summary>
	/// Decides which property names of an object or type are offered, returning either a name array
	/// or null.
	/// </summary>
	internal static class PropertyFilter
	{
		private static PropertyFilterRule[] rules;

		/// <summary>
		/// For a type, every rule whose TargetType is assignable from objectType applies in array
		/// order. Any matching rule with no names makes the result null wherever it sits. For
		/// example, ToolStripButton matches only the ToolStripItem rule and gives {"Text",
		/// "ToolTipText"}, TextBox hits its own empty rule and gives null, and Label matches only
		/// the Control rule and gives {"Text"}.
		/// </summary>
		public static string[] GetFilteredProperties(Type objectType, object obj)
		{
			if (obj != null)
			{
				// When an instance is given, the decision is made entirely by the metadata and the type rules
				// below are not consulted.
				if (MetaDataAttribute.IsLocalizationNotDiscovered(obj)) return null;
				return MetaDataAttribute.GetProperties(obj);
			}

			// Names from several matching rules are merged without duplicates, keeping first-seen
			// order.
			List<string> properties = new List<string>();
			foreach (PropertyFilterRule rule in rules)
			{
				if (rule.TargetType.IsAssignableFrom(objectType))
				{
					if (rule.PropertyNames == null || rule.PropertyNames.Length == 0) return null;
					foreach (string name in rule.PropertyNames)
						if (!properties.Contains(name))
							properties.Add(name);
				}
			}
			// No matching rule also yields null, the same result an empty rule gives.
			if (properties.Count > 0) return properties.ToArray();
			return null;
		}

		/// <summary>
		/// Runs once before the first call, so rules is never null inside GetFilteredProperties.
		/// </summary>
		static PropertyFilter()
		{
			// Passing a literal null to the params parameter binds it as the array itself, so
			// those rules hold a null PropertyNames rather than an array containing null.
			rules = new PropertyFilterRule[]
				{
					new PropertyFilterRule(typeof(System.Windows.Forms.ToolStripControlHost), null),
					new PropertyFilterRule(typeof(System.Windows.Forms.ToolStripSeparator), null),
					new PropertyFilterRule(typeof(System.Windows.Forms.ToolStripItem), "Text", "ToolTipText"),
					new PropertyFilterRule(typeof(System.Windows.Forms.ColumnHeader), "Text"),
					new PropertyFilterRule(typeof(System.Windows.Forms.NumericUpDown), null),
					new PropertyFilterRule(typeof(System.Windows.Forms.TextBox), null),
					new PropertyFilterRule(typeof(System.Windows.Forms.ComboBox), null),
					new PropertyFilterRule(typeof(System.Windows.Forms.DateTimePicker), null),
					new PropertyFilterRule(typeof(System.Windows.Forms.Control), "Text")
				};
		}
	}
	#endregion

	#region PropertyFilterRule
	/// <summary>
	/// One entry of the filter table: a base type and the property names offered for it and its
	/// subclasses.
	/// </summary>
	internal class PropertyFilterRule
	{
		public Type TargetType;
		public string[] PropertyNames;

		public PropertyFilterRule(Type objectType, params string[] propertyNames)
		{
			this.TargetType = objectType;
			this.PropertyNames = propertyNames;
		}
	}
	#endregion

	#region DTE
	/// <summary>
	/// The static fields are process-wide and written by Initialize; the instance field holds the
	/// automation root object that Solution reads from.
	/// </summary>
	public struct DTE
	{
		public static Assembly EnvDTE;
		public static Assembly EnvDTE80;
		public static Assembly VSLangProj;
		public static Assembly VSLangProj2;
		public static Assembly VSLangProj80;

		private static Type TypeOf_DTE;
		private static Type TypeOf_prjReferenceType;
		private static PropertyInfo _Solution;
		private object _DTE;

		public DTE(object obj)
		{
			_DTE = obj;
		}

		/// <summary>
		/// Any load failure becomes null, so Initialize reports false instead of throwing.
		/// </summary>
		private static Assembly LoadAssembly(string name)
		{
			try
			{
				return Assembly.Load(name);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The assemblies must be loaded first, because every wrapper Initialize below reads
		/// DTE.EnvDTE, DTE.VSLangProj and the rest. The first failure returns false and leaves the
		/// later statics unset or holding values from an earlier run. GetService is looked up with
		/// NonPublic binding because it is protected on ComponentDesigner.
		/// </summary>
		public static bool Initialize(System.ComponentModel.Design.ComponentDesigner componentDesigner, ref DTE dte)
		{
			EnvDTE = LoadAssembly("EnvDTE");
			if (EnvDTE == null) return false;

			EnvDTE80 = LoadAssembly("EnvDTE80");
			if (EnvDTE80 == null) return false;

			VSLangProj = LoadAssembly("VSLangProj");
			if (VSLangProj == null) return false;

			VSLangProj2 = LoadAssembly("VSLangProj2");
			if (VSLangProj2 == null) return false;

			VSLangProj80 = LoadAssembly("VSLangProj80");
			if (VSLangProj80 == null) return false;

			TypeOf_DTE = GetType(EnvDTE, "EnvDTE._DTE");
			if (TypeOf_DTE == null) return false;
			TypeOf_prjReferenceType = GetType(VSLangProj, "VSLangProj.prjReferenceType");
			if (TypeOf_prjReferenceType == null) return false;

			_Solution = GetPropertyInfo(TypeOf_DTE, "Solution");
			if (_Solution == null) return false;
			// Project.Initialize needs VSLangProj80 as well as EnvDTE, so it can only run after
			// all five loads succeed.
			if (!Project.Initialize()) return false;
			if (!Solution.Initialize()) return false;
			if (!ProjectItems.Initialize()) return false;
			if (!ProjectItem.Initialize()) return false;
			if (!Reference.Initialize()) return false;
			if (!PrjKind.Initialize()) return false;
			if (!PrjKind2.Initialize()) return false;
			if (!Projects.Initialize()) return false;
			if (!References.Initialize()) return false;
			if (!SolutionBuild.Initialize()) return false;

			MethodInfo getService = componentDesigner.GetType().GetMethod("GetService", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (getService == null) return false;

			// The root object is requested by the interface type resolved above; a host without
			// that service yields null and the method returns false.
			dte._DTE = getService.Invoke(componentDesigner, new object[] { TypeOf_DTE });
			if (dte._DTE == null) return false;

			return true;
		}

		/// <summary>
		/// throwOnError is false, so a missing type comes back as null, which is what every
		/// Initialize null check relies on.
		/// </summary>
		public static Type GetType(Assembly assembly, string typeName)
		{
			return assembly.GetType(typeName, false);
		}

		public static PropertyInfo GetPropertyInfo(Type type, string propertyName)
		{
			return type.GetProperty(propertyName);
		}

		public static FieldInfo GetFieldInfo(Type type, string fieldName)
		{
			return type.GetField(fieldName);
		}

		/// <summary>
		/// Type.GetMethod by name alone throws AmbiguousMatchException when the type has several
		/// overloads of that name.
		/// </summary>
		public static MethodInfo GetMethodInfo(Type type, string methodName)
		{
			return type.GetMethod(methodName);
		}

		/// <summary>
		/// Parses the enum member by name against the type resolved in Initialize; before that
		/// succeeds, the type is null and Enum.Parse throws.
		/// </summary>
		public static object prjReferenceTypeAssembly
		{
			get
			{
				return Enum.Parse(TypeOf_prjReferenceType, "prjReferenceTypeAssembly");
			}
		}

		/// <summary>
		/// Each read calls through reflection and wraps a fresh Solution; nothing is cached.
		/// </summary>
		public Solution Solution
		{
			get
			{
				return new Solution(_Solution.GetValue(_DTE, null));
			}
		}

		/// <summary>
		/// True only when the service lookup in Initialize produced an object.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return (_DTE != null);
			}
		}
	}
	#endregion

	#region Solution
	/// <summary>
	/// Like every wrapper here: static handles are filled by Initialize, and the instance field is
	/// the wrapped automation object.
	/// </summary>
	public struct Solution
	{
		private static Type TypeOf_Solution;
		private static PropertyInfo _FullName;
		private static PropertyInfo _SolutionBuild;
		private static PropertyInfo _Projects;
		private object _Solution;

		public Solution(object obj)
		{
			_Solution = obj;
		}

		public static bool Initialize()
		{
			TypeOf_Solution = DTE.GetType(DTE.EnvDTE, "EnvDTE._Solution");
			if (TypeOf_Solution == null) return false;
			_FullName = DTE.GetPropertyInfo(TypeOf_Solution, "FullName");
			if (_FullName == null) return false;
			_SolutionBuild = DTE.GetPropertyInfo(TypeOf_Solution, "SolutionBuild");
			if (_SolutionBuild == null) return false;
			_Projects = DTE.GetPropertyInfo(TypeOf_Solution, "Projects");
			if (_Projects == null) return false;
			return true;
		}

		public string FullName
		{
			get
			{
				// "as string" turns a non-string value into null instead of throwing.
				return _FullName.GetValue(_Solution, null) as string;
			}
		}

		public SolutionBuild SolutionBuild
		{
			get
			{
				return new SolutionBuild(_SolutionBuild.GetValue(_Solution, null));
			}
		}

		public Projects Projects
		{
			get
			{
				return new Projects(_Projects.GetValue(_Solution, null));
			}
		}

		public bool IsValid
		{
			get
			{
				return (_Solution != null);
			}
		}
	}
	#endregion

	#region SolutionBuild
	public struct SolutionBuild
	{
		private static Type TypeOf_SolutionBuild;
		private static PropertyInfo _StartupProjects;
		private object _SolutionBuild;

		public SolutionBuild(object obj)
		{
			_SolutionBuild = obj;
		}

		public static bool Initialize()
		{
			TypeOf_SolutionBuild = DTE.GetType(DTE.EnvDTE, "EnvDTE.SolutionBuild");
			if (TypeOf_SolutionBuild == null) return false;
			_StartupProjects = DTE.GetPropertyInfo(TypeOf_SolutionBuild, "StartupProjects");
			if (_StartupProjects == null) return false;
			return true;
		}

		/// <summary>
		/// Returned as a raw object, without a wrapper.
		/// </summary>
		public object StartupProjects
		{
			get
			{
				return _StartupProjects.GetValue(_SolutionBuild, null);
			}
		}

		public bool IsValid
		{
			get
			{
				return (_SolutionBuild != null);
			}
		}
	}
	#endregion

	#region Project
	/// <summary>
	/// Besides EnvDTE.Project members, Initialize resolves References from VSLangProj80.VSProject2,
	/// because that property lives on the project's Object, not on the project itself.
	/// </summary>
	public struct Project
	{
		private static Type TypeOf_Project;
		private static Type TypeOf_VSProject2;
		private static PropertyInfo _ProjectItems;
		private static PropertyInfo _UniqueName;
		private static PropertyInfo _Object;
		private static PropertyInfo _Kind;
		private static PropertyInfo _References;
		private static PropertyInfo _FileName;
		private static MethodInfo _Save;
		private object _Project;

		public Project(object obj)
		{
			_Project = obj;
		}

		public static bool Initialize()
		{
			TypeOf_Project = DTE.GetType(DTE.EnvDTE, "EnvDTE.Project");
			if (TypeOf_Project == null) return false;
			_ProjectItems = DTE.GetPropertyInfo(TypeOf_Project, "ProjectItems");
			if (_ProjectItems == null) return false;
			_UniqueName = DTE.GetPropertyInfo(TypeOf_Project, "UniqueName");
			if (_UniqueName == null) return false;
			_Object = DTE.GetPropertyInfo(TypeOf_Project, "Object");
			if (_Object == null) return false;
			TypeOf_VSProject2 = DTE.GetType(DTE.VSLangProj80, "VSLangProj80.VSProject2");
			if (TypeOf_VSProject2 == null) return false;
			_Kind = DTE.GetPropertyInfo(TypeOf_Project, "Kind");
			if (_Kind == null) return false;
			_References = DTE.GetPropertyInfo(TypeOf_VSProject2, "References");
			if (_References == null) return false;
			_FileName = DTE.GetPropertyInfo(TypeOf_Project, "FileName");
			if (_FileName == null) return false;
			_Save = DTE.GetMethodInfo(TypeOf_Project, "Save");
			if (_Save == null) return false;
			return true;
		}

		/// <summary>
		/// Only clears this copy's field; because this is a struct, other copies still hold the
		/// project.
		/// </summary>
		public void Dispose()
		{
			_Project = null;
		}

		public void Save()
		{
			// Passes a single null argument for Save's one parameter.
			_Save.Invoke(_Project, new object[] { null });
		}

		public ProjectItems ProjectItems
		{
			get
			{
				return new ProjectItems(_ProjectItems.GetValue(_Project, null));
			}
		}

		public string UniqueName
		{
			get
			{
				// Unlike the other getters, any failure here is swallowed into null, so ToString
				// of a source never throws from this call.
				try
				{
					return (string)_UniqueName.GetValue(_Project, null);
				}
				catch
				{
					return null;
				}
			}
		}

		public object Object
		{
			get
			{
				return _Object.GetValue(_Project, null);
			}
		}

		/// <summary>
		/// Plain string comparison of Kind against three constants; any other kind, the VSA
		/// constant included, gives false.
		/// </summary>
		public bool IsLangProject
		{
			get
			{
				string prjKind = Kind;
				return prjKind == PrjKind.prjKindCSharpProject ||
							 prjKind == PrjKind.prjKindVBProject ||
							 prjKind == PrjKind2.prjKindVJSharpProject;
			}
		}

		public string Kind
		{
			get
			{
				return (string)_Kind.GetValue(_Project, null);
			}
		}

		/// <summary>
		/// Reads References off the Object value using the handle taken from VSProject2, so it
		/// works only when Object implements that interface.
		/// </summary>
		public References References
		{
			get
			{
				object p1 = Object;
				return new References(_References.GetValue(p1, null));
			}
		}

		public string FileName
		{
			get
			{
				return _FileName.GetValue(_Project, null) as string;
			}
		}

		public bool IsValid
		{
			get
			{
				return (_Project != null);
			}
		}
	}
	#endregion

	#region ProjectItems
	/// <summary>
	/// The indexer passes the int straight to Item; the loops in this file count from 1 to Count
	/// inclusive.
	/// </summary>
	public struct ProjectItems
	{
		private static Type TypeOf_ProjectItems;
		private static PropertyInfo _Count;
		private static MethodInfo _Item;
		private static MethodInfo _AddFolder;
		private static MethodInfo _AddFromFileCopy;
		private object _ProjectItems;

		public ProjectItems(object obj)
		{
			_ProjectItems = obj;
		}

		public static bool Initialize()
		{
			TypeOf_ProjectItems = DTE.GetType(DTE.EnvDTE, "EnvDTE.ProjectItems");
			if (TypeOf_ProjectItems == null) return false;
			_Count = DTE.GetPropertyInfo(TypeOf_ProjectItems, "Count");
			if (_Count == null) return false;
			_Item = DTE.GetMethodInfo(TypeOf_ProjectItems, "Item");
			if (_Item == null) return false;
			_AddFolder = DTE.GetMethodInfo(TypeOf_ProjectItems, "AddFolder");
			if (_AddFolder == null) return false;
			_AddFromFileCopy = DTE.GetMethodInfo(TypeOf_ProjectItems, "AddFromFileCopy");
			if (_AddFromFileCopy == null) return false;
			return true;
		}

		public int Count
		{
			get
			{
				return (int)_Count.GetValue(_ProjectItems, null);
			}
		}

		public ProjectItem this[int index]
		{
			get
			{
				return new ProjectItem(_Item.Invoke(_ProjectItems, new object[] { index }));
			}
		}

		public bool IsValid
		{
			get
			{
				return (_ProjectItems != null);
			}
		}

		public ProjectItem AddFolder(string name, string kind)
		{
			return new ProjectItem(_AddFolder.Invoke(_ProjectItems, new object[] { name, kind }));
		}

		public ProjectItem AddFromFileCopy(string fileName)
		{
			return new ProjectItem(_AddFromFileCopy.Invoke(_ProjectItems, new object[] { fileName }));
		}
	}
	#endregion

	#region Projects
	public struct Projects
	{
		private static Type TypeOf_Projects;
		private static PropertyInfo _Count;
		private static MethodInfo _Item;
		private object _Projects;

		public Projects(object obj)
		{
			_Projects = obj;
		}

		public static bool Initialize()
		{
			TypeOf_Projects = DTE.GetType(DTE.EnvDTE, "EnvDTE.Projects");
			if (TypeOf_Projects == null) return false;
			_Count = DTE.GetPropertyInfo(TypeOf_Projects, "Count");
			if (_Count == null) return false;
			_Item = DTE.GetMethodInfo(TypeOf_Projects, "Item");
			if (_Item == null) return false;
			return true;
		}

		public int Count
		{
			get
			{
				return (int)_Count.GetValue(_Projects, null);
			}
		}

		public Project this[int index]
		{
			get
			{
				return new Project(_Item.Invoke(_Projects, new object[] { index }));
			}
		}

		public bool IsValid
		{
			get
			{
				return (_Projects != null);
			}
		}
	}
	#endregion

	#region ProjectItem
	/// <summary>
	/// get_FileNames is the getter of an indexed property, resolved as a method so it can be
	/// invoked with an index argument.
	/// </summary>
	public struct ProjectItem
	{
		private static Type TypeOf_ProjectItem;
		private static PropertyInfo _ProjectItems;
		private static PropertyInfo _Name;
		private static PropertyInfo _FileCount;
		private static MethodInfo _GetFileName;
		private static MethodInfo _Remove;
		private object _ProjectItem;

		public ProjectItem(object obj)
		{
			_ProjectItem = obj;
		}

		public static bool Initialize()
		{
			TypeOf_ProjectItem = DTE.GetType(DTE.EnvDTE, "EnvDTE.ProjectItem");
			if (TypeOf_ProjectItem == null) return false;
			_ProjectItems = DTE.GetPropertyInfo(TypeOf_ProjectItem, "ProjectItems");
			if (_ProjectItems == null) return false;
			_Name = DTE.GetPropertyInfo(TypeOf_ProjectItem, "Name");
			if (_Name == null) return false;
			_FileCount = DTE.GetPropertyInfo(TypeOf_ProjectItem, "FileCount");
			if (_FileCount == null) return false;
			_GetFileName = DTE.GetMethodInfo(TypeOf_ProjectItem, "get_FileNames");
			if (_GetFileName == null) return false;
			_Remove = DTE.GetMethodInfo(TypeOf_ProjectItem, "Remove");
			if (_Remove == null) return false;
			return true;
		}

		public void Dispose()
		{
			_ProjectItem = null;
		}

		/// <summary>
		/// Clears the field after removal, so IsValid and Initialized turn false on this copy.
		/// </summary>
		public void Remove()
		{
			_Remove.Invoke(_ProjectItem, null);
			_ProjectItem = null;
		}

		public bool Initialized
		{
			get
			{
				return (_ProjectItem != null);
			}
		}

		public ProjectItems ProjectItems
		{
			get
			{
				return new ProjectItems(_ProjectItems.GetValue(_ProjectItem, null));
			}
		}

		public string Name
		{
			get
			{
				return (string)_Name.GetValue(_ProjectItem, null);
			}
		}

		/// <summary>
		/// The property value is a boxed short, and unboxing needs the exact type, so it is unboxed
		/// as short before widening to int.
		/// </summary>
		public int FileCount
		{
			get
			{
				return (short)_FileCount.GetValue(_ProjectItem, null);
			}
		}

		/// <summary>
		/// Reads the first file name at index 0 passed as a short; an item with no files gives
		/// null.
		/// </summary>
		public string FileName
		{
			get
			{
				if (FileCount > 0)
					return (string)_GetFileName.Invoke(_ProjectItem, new object[] { (short)0 });
				return null;
			}
		}

		public bool IsValid
		{
			get
			{
				return (_ProjectItem != null);
			}
		}
	}
	#endregion

	#region Reference
	/// <summary>
	/// Wraps a VSLangProj reference; Type returns the raw enum value without a wrapper.
	/// </summary>
	public struct Reference
	{
		private static Type TypeOf_Reference;
		private static PropertyInfo _Type;
		private static PropertyInfo _Path;
		private object _Reference;

		public Reference(object obj)
		{
			_Reference = obj;
		}

		public static bool Initialize()
		{
			TypeOf_Reference = DTE.GetType(DTE.VSLangProj, "VSLangProj.Reference");
			if (TypeOf_Reference == null) return false;
			_Type = DTE.GetPropertyInfo(TypeOf_Reference, "Type");
			if (_Type == null) return false;
			_Path = DTE.GetPropertyInfo(TypeOf_Reference, "Path");
			if (_Path == null) return false;
			return true;
		}

		public void Dispose()
		{
			_Reference = null;
		}

		public object Type
		{
			get
			{
				return _Type.GetValue(_Reference, null);
			}
		}

		public string Path
		{
			get
			{
				return (string)_Path.GetValue(_Reference, null);
			}
		}

		public bool IsValid
		{
			get
			{
				return (_Reference != null);
			}
		}
	}
	#endregion

	#region PrjKind
	/// <summary>
	/// Static only: the project-kind constants are read from fields of VSLangProj.PrjKind, and
	/// GetValue(null) reads a static field.
	/// </summary>
	public struct PrjKind
	{
		private static Type TypeOf_PrjKind;
		private static FieldInfo _prjKindCSharpProject;
		private static FieldInfo _prjKindVBProject;
		private static FieldInfo _prjKindVSAProject;

		public static bool Initialize()
		{
			TypeOf_PrjKind = DTE.GetType(DTE.VSLangProj, "VSLangProj.PrjKind");
			if (TypeOf_PrjKind == null) return false;
			_prjKindCSharpProject = DTE.GetFieldInfo(TypeOf_PrjKind, "prjKindCSharpProject");
			if (_prjKindCSharpProject == null) return false;
			_prjKindVBProject = DTE.GetFieldInfo(TypeOf_PrjKind, "prjKindVBProject");
			if (_prjKindVBProject == null) return false;
			_prjKindVSAProject = DTE.GetFieldInfo(TypeOf_PrjKind, "prjKindVSAProject");
			if (_prjKindVSAProject == null) return false;
			return true;
		}

		public static string prjKindCSharpProject
		{
			get
			{
				return (string)_prjKindCSharpProject.GetValue(null);
			}
		}

		public static string prjKindVBProject
		{
			get
			{
				return (string)_prjKindVBProject.GetValue(null);
			}
		}

		public static string prjKindVSAProject
		{
			get
			{
				return (string)_prjKindVSAProject.GetValue(null);
			}
		}
	}
	#endregion

	#region PrjKind2
	/// <summary>
	/// Holds the one project-kind constant that comes from VSLangProj2 rather than VSLangProj.
	/// </summary>
	public struct PrjKind2
	{
		private static Type TypeOf_PrjKind2;
		private static FieldInfo _prjKindVJSharpProject;

		public static bool Initialize()
		{
			TypeOf_PrjKind2 = DTE.GetType(DTE.VSLangProj2, "VSLangProj2.PrjKind2");
			if (TypeOf_PrjKind2 == null) return false;
			_prjKindVJSharpProject = DTE.GetFieldInfo(TypeOf_PrjKind2, "prjKindVJSharpProject");
			if (_prjKindVJSharpProject == null) return false;
			return true;
		}

		public static string prjKindVJSharpProject
		{
			get
			{
				return (string)_prjKindVJSharpProject.GetValue(null);
			}
		}
	}
	#endregion

	#region References
	/// <summary>
	/// Same count-and-Item pattern as Projects, over VSLangProj.References.
	/// </summary>
	public struct References
	{
		private static Type TypeOf_References;
		private static PropertyInfo _Count;
		private static MethodInfo _Item;
		private object _References;

		public References(object obj)
		{
			_References = obj;
		}

		public static bool Initialize()
		{
			TypeOf_References = DTE.GetType(DTE.VSLangProj, "VSLangProj.References");
			if (TypeOf_References == null) return false;
			_Count = DTE.GetPropertyInfo(TypeOf_References, "Count");
			if (_Count == null) return false;
			_Item = DTE.GetMethodInfo(TypeOf_References, "Item");
			if (_Item == null) return false;
			return true;
		}

		public int Count
		{
			get
			{
				return (int)_Count.GetValue(_References, null);
			}
		}

		public Reference this[int index]
		{
			get
			{
				return new Reference(_Item.Invoke(_References, new object[] { index }));
			}
		}

		public bool IsValid
		{
			get
			{
				return (_References != null);
			}
		}
	}
	#endregion

	#region ReferenceResourceInfo / ReferenceResourceList
	/// <summary>
	/// Ties a project reference to its loaded assembly, a resource type, and a list of localization
	/// sources.
	/// </summary>
	internal class ReferenceResourceInfo : IDisposable
	{
		private Reference reference;
		private Assembly assembly;
		private Type resourceType;
		private ProjectLocalizationList entries = new ProjectLocalizationList();

		public ReferenceResourceInfo(Reference reference, Assembly assembly, Type resourceType)
		{
			this.reference = reference;
			this.assembly = assembly;
			this.resourceType = resourceType;
		}

		/// <summary>
		/// reference.Dispose clears only this object's copy of the struct.
		/// </summary>
		public void Dispose()
		{
			reference.Dispose();
			assembly = null;
			resourceType = null;
			entries = null;
		}

		public override string ToString()
		{
			return GetAssembly().GetName().Name;
		}

		public string GetAssemblyName()
		{
			return assembly.GetName().Name;
		}

		/// <summary>
		/// With an assembly named Foo, fr-FR gives "Foo.fr-FR.resx", and null or the invariant
		/// culture gives "Foo.resx".
		/// </summary>
		public string GetResourceFileName(CultureInfo ci)
		{
			string filename = this.GetAssemblyName();
			if (ci == null || ci == CultureInfo.InvariantCulture)
				return filename + ".resx";
			return filename + "." + ci.Name + ".resx";
		}

		/// <summary>
		/// Parses the file name, then compares its name part with the assembly name
		/// case-insensitively; ci is set by the parse even when the names differ.
		/// </summary>
		public bool IsMatchingResourceName(string fileName, out CultureInfo ci)
		{
			string name;
			if (!MetaDataAttribute.TryParseResourceFileName(fileName, out name, out ci)) return false;
			return name.ToLower() == this.GetAssemblyName().ToLower();
		}

		public Reference GetReference()
		{
			return reference;
		}

		public Assembly GetAssembly()
		{
			return assembly;
		}

		public void SetAssembly(Assembly value)
		{
			assembly = value;
		}

		public Type GetResourceType()
		{
			return resourceType;
		}

		public void SetResourceType(Type value)
		{
			resourceType = value;
		}

		public ProjectLocalizationList GetEntries()
		{
			return entries;
		}

		/// <summary>
		/// Always the image at index 7 of the shared image list.
		/// </summary>
		public Image GetImage()
		{
			return MetaDataAttribute.GetImageList().Images[7];
		}
	}

	/// <summary>
	/// Keeps referenced-assembly entries, searched linearly with the first match winning.
	/// </summary>
	internal class ReferenceResourceList : List<ReferenceResourceInfo>
	{
		/// <summary>
		/// Returns NULL if not found
		/// </summary>
		public ReferenceResourceInfo FindByAssemblyName(string name)
		{
			// Exact, case-sensitive comparison, unlike TryFindByFileName, which lowercases both
			// sides.
			foreach (ReferenceResourceInfo ap in this)
				if (ap.GetAssembly().GetName().Name == name)
					return ap;
			return null;
		}

		/// <summary>
		/// Returns False if not a satellite assembly
		/// </summary>
		public bool TryFindByFileName(string satelliteAssemblyFilename, out ReferenceResourceInfo ar, out CultureInfo art)
		{
			ar = null;
			string name;
			// A file name that cannot be split into a name and culture is treated as not a
			// satellite file, and ar stays null.
			if (!MetaDataAttribute.TryParseResourceFileName(satelliteAssemblyFilename, out name, out art)) return false;
			// Lowercased so that file names and assembly names match regardless of case; art keeps
			// the parsed culture even when no entry matches.
			name = name.ToLower();
			foreach (ReferenceResourceInfo ai in this)
				if (ai.GetAssemblyName().ToLower() == name)
				{
					ar = ai;
					break;
				}
			return (ar != null);
		}
	}
	#endregion

	#region Project Utils
	/// <summary>
	/// Wraps one project; isPrimary is stored as given and reported by GetIsPrimary.
	/// </summary>
	internal class ProjectLocalizationSource : IDisposable
	{
		private Project project;
		private bool isPrimary;
		private ReferenceResourceList resources = new ReferenceResourceList();

		public ProjectLocalizationSource(Project proj, bool isPrimary)
		{
			project = proj;
			this.isPrimary = isPrimary;
		}

		/// <summary>
		/// Release also drops the resource list, so GetResources returns null afterwards;
		/// IDisposable.Dispose releases only the project.
		/// </summary>
		public void Release()
		{
			project.Dispose();
			resources = null;
		}

		void IDisposable.Dispose()
		{
			project.Dispose();
		}

		/// <summary>
		/// Scans the project's top-level items from 1 to Count for an exact, case-sensitive name
		/// match. When false is returned, the ref value is meaningless, since it may hold the last
		/// item scanned. Reflection wraps failures from AddFolder in an inner exception, so the
		/// message box shows the inner message when there is one.
		/// </summary>
		public bool FindOrCreateFolder(bool add, ref ProjectItem localizedResFolder)
		{
			ProjectItems items = GetProject().ProjectItems;

			int count = items.Count;
			for (int i = 1; i <= count; i++)
			{
				localizedResFolder = GetProject().ProjectItems[i];
				if (localizedResFolder.Name == "C1LocalizedResources") return true;
			}

			if (!add) return false;
			try
			{
				localizedResFolder = GetProject().ProjectItems.AddFolder("C1LocalizedResources", null);
				return true;
			}
			catch (Exception err)
			{
				MessageBox.Show(
					string.Format(DesignLocalizationStrings.Localizer.CantCreateLocalizedFolder, "C1LocalizedResources",
						(err.InnerException == null ? err.Message : err.InnerException.Message)),
					DesignLocalizationStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Never creates the folder. It returns null when the folder is missing or empty, otherwise
		/// the file paths of items whose names parse as resource files of ap's assembly. That list
		/// can be empty.
		/// </summary>
		public List<string> GetLocalizedFilePaths(ReferenceResourceInfo ap)
		{
			ProjectItem localizedResources = new ProjectItem();
			if (!FindOrCreateFolder(false, ref localizedResources)) return null;
			if (localizedResources.ProjectItems.Count == 0) return null;

			List<string> res = new List<string>();
			// Count is re-read through reflection on every pass.
			for (int i = 1; i <= localizedResources.ProjectItems.Count; i++)
			{
				ProjectItem pi = localizedResources.ProjectItems[i];
				CultureInfo la;
				if ((pi.FileName != null) && ap.IsMatchingResourceName(pi.Name, out la))
					res.Add(pi.FileName);
			}

			return res;
		}

		public override string ToString()
		{
			return project.UniqueName;
		}

		public Project GetProject()
		{
			return project;
		}

		public bool GetIsPrimary()
		{
			return isPrimary;
		}

		public bool IsLanguageProject()
		{
			return project.IsLangProject;
		}

		/// <summary>
		/// 3 = CS, 4 = VB, 5 = JS, 6 = other
		/// </summary>
		/// <returns></returns>
		public int GetProjectKindId()
		{
			string prjKind = project.Kind;
			if (prjKind == PrjKind.prjKindCSharpProject) return 3;
			if (prjKind == PrjKind.prjKindVBProject) return 4;
			if (prjKind == PrjKind2.prjKindVJSharpProject) return 5;
			return 6;
		}

		public Image GetProjectImage()
		{
			int idx = GetProjectKindId();
			if (idx == -1) return null;
			// Calls GetProjectKindId a second time, which reads Kind again through reflection.
			return MetaDataAttribute.GetImageList().Images[GetProjectKindId()];
		}

		public ReferenceResourceList GetResources()
		{
			return resources;
		}
	}

	/// <summary>
	/// Holds the localization sources that a ReferenceResourceInfo keeps in its entries.
	/// </summary>
	internal class ProjectLocalizationList : List<ProjectLocalizationSource>
	{
	}
	#endregion
}

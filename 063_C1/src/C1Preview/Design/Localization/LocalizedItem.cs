/*
 * Builds a tree of localizable strings for the design-time localizer, then loads and saves their
 * per-culture translations as resx files in a project. LoadForms fills the tree by reflection.
 * Read-only public static string properties of the resource type and its nested types become
 * leaves, as do non-empty string properties of Control types in the assembly that can be created
 * without arguments. Resx files are then read, and each key is matched to a leaf by its dotted
 * path. Each leaf keeps one LocalizedEntry per culture, and entries adjust counters on their
 * culture's LocaleEntry as their flags change. SaveAll writes every entry that has its own value
 * into one resx per culture, then brings the project's item list in line.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Globalization;
using C1.C1Preview.Localization;
using System.Drawing;
using System.Drawing.Design;
using C1.C1PreviewClient;

#endregion Using directives

namespace C1.C1Preview.Design.Localization
{
	#region ResourceNode
	/// <summary>
	/// Base of every tree node; Name is one segment of the node's dotted path and LocalizedText is
	/// the caption shown for it.
	/// </summary>
	internal abstract class ResourceNode
	{
		#region Fields

		/// <summary>
		/// Parent link used by GetFullPath to climb the tree; null for the root document.
		/// </summary>
		public ResourceNode parent;
		public string Name;
		public string LocalizedText;

		#endregion Fields

		#region Constructors & Destructors

		public ResourceNode(ResourceNode parent, string name)
		{
			this.parent = parent;
			this.Name = name;
		}

		/// <summary>
		/// Looks the caption up in custom strings under a key built from the declaring-type chain,
		/// and falls back to defaultDisplayText when the lookup gives null or empty.
		/// </summary>
		public ResourceNode(ResourceNode parent, Type t, string aName, string defaultDisplayText)
			: this(parent, aName)
		{
			StringBuilder sb = new StringBuilder(@"StringsDescriptions.");
			sb.Append(aName);
			// Take a property Foo on nested type Outer.Inner: the loop inserts Inner right after
			// the prefix, giving StringsDescriptions.Inner.Foo, and leaves t at Outer, the
			// outermost type, which is the type passed to the lookup.
			for (Type ddc = t.DeclaringType; ddc != null; ddc = ddc.DeclaringType)
			{
				sb.Insert(@"StringsDescriptions.".Length, '.');
				sb.Insert(@"StringsDescriptions.".Length, t.Name);
				t = ddc;
			}
			LocalizedText = StringsManager.GetCustomString(t, sb.ToString(), String.Empty);
			if (string.IsNullOrEmpty(LocalizedText))
				LocalizedText = defaultDisplayText;
		}

		#endregion Constructors & Destructors

		#region Methods

		/// <summary>
		/// Returns the node's Name as the image key, and adds one icon per node class keyed by the
		/// class name, so all nodes of a class share the selected image.
		/// </summary>
		public virtual void RegisterImage(ImageList imageList, out string imageKey, out string selectedKey)
		{
			imageKey = this.Name;
			selectedKey = this.GetType().Name;
			if (!imageList.Images.ContainsKey(selectedKey))
			{
				imageList.Images.Add(selectedKey, GetIcon());
			}
		}

		#endregion Methods

		#region Abstract members

		public abstract void CollectStrings(List<StringPropertyNode> changedProperties);
		public abstract bool HasChanges();
		public abstract Image GetIcon();

		#endregion Abstract members

		# region Public methods

		/// <summary>
		/// Joins Names from this node upward with dots and stops below the LocalizationDocument
		/// root, so a property SaveToFile under a nested type node Errors yields Errors.SaveToFile;
		/// this is the resx key SaveAll writes and FindByPath resolves.
		/// </summary>
		public string GetFullPath()
		{
			StringBuilder result = new StringBuilder(this.Name);
			ResourceNode item = this.parent;
			while (item != null && !(item is LocalizationDocument))
			{
				result.Insert(0, '.');
				result.Insert(0, item.Name);
				item = item.parent;
			}
			return result.ToString();
		}

		#endregion Public methods
	}
	#endregion ResourceNode

	#region NodeList

	/// <summary>
	/// Describes collection of resource items.
	/// </summary>
	internal class NodeList : List<ResourceNode>
	{
		#region Private

		/// <summary>
		/// Adds a StringPropertyNode under group for each filtered name that is a readable public
		/// instance string property with a non-empty value on obj; the nodes take notDiscoveredAs
		/// as their type, so captions are looked up on the resource type, not the control.
		/// </summary>
		private void AddInternal(object obj, Type type, Type notDiscoveredAs, object metadata, FieldNode group)
		{
			if (obj == null)
				return;
			string[] fieldsToDiscover = PropertyFilter.GetFilteredProperties(type, metadata);
			if (fieldsToDiscover == null || fieldsToDiscover.Length == 0)
				return;

			PropertyInfo pi;
			string value;
			foreach (var field in fieldsToDiscover)
			{
				pi = type.GetProperty(field, BindingFlags.Public | BindingFlags.Instance);
				if (pi != null && pi.CanRead && pi.PropertyType == typeof(string))
				{
					value = pi.GetValue(obj, null) as string;
					if (value != null && value.Length > 0)
					{
						group.GetChildren().Add(new StringPropertyNode(group, notDiscoveredAs, field, value, string.Empty));
					}
				}
			}
		}

		#endregion Private

		#region Internal

		/// <summary>
		/// Adds a group for a Control type only if it carries the metadata attribute, is not marked
		/// as not discovered and has a parameterless constructor, public or not; a temporary
		/// instance is created, and disposed by the using block, so current property values can be
		/// read.
		/// </summary>
		internal void AddControlType(ControlNode assembly, Type type, Type notDiscoveredAs)
		{
			object metadata = MetaDataAttribute.GetMetaData(type.GetCustomAttributes(false));
			if (metadata == null || MetaDataAttribute.IsLocalizationNotDiscovered(metadata))
				return;

			ConstructorInfo ci = type.GetConstructor(
				BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic,
				null, new Type[] { }, null);

			if (ci == null)
				return;

			using (Control control = (Control)ci.Invoke(null))
			{
				FieldNode group = new FieldNode(assembly, type.Name, type);
				AddInternal(control, type, notDiscoveredAs, metadata, group);

				FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				foreach (FieldInfo fi in fields)
				{
					// Field groups are named without an m_ prefix, so a field m_label becomes the
					// path segment label; a field group is kept only when it found strings.
					string name = fi.Name.StartsWith("m_") ? fi.Name.Substring(2) : fi.Name;
					FieldNode fieldGroup = new FieldNode(group, name, fi.FieldType);
					AddInternal(fi.GetValue(control), fi.FieldType, notDiscoveredAs, MetaDataAttribute.GetMetaData(fi.GetCustomAttributes(false)), fieldGroup);
					if (fieldGroup.GetChildren().Count > 0)
						group.GetChildren().Add(fieldGroup);
				}

				// When the type has a Text property, the instance's runtime type is filtered again
				// with null metadata, adding whatever PropertyFilter returns for that case to the
				// same group.
				PropertyInfo textpi = type.GetProperty("Text");
				if (textpi != null)
					AddInternal(control, control.GetType(), notDiscoveredAs, null, group);

				// Empty groups are dropped, so types with nothing to translate never appear in the
				// tree.
				if (group.GetChildren().Count > 0)
					Add(group);
			}
		}

		/// <summary>
		/// Adds a leaf for each public static string property that is readable but not writable and
		/// carries metadata not marked as not discovered, with its current value as the default; it
		/// then recurses into public nested types and keeps a TypeNode only when it collected
		/// something.
		/// </summary>
		internal void AddStaticStrings(TypeNode assembly, Type type)
		{
			PropertyInfo[] pis = type.GetProperties(BindingFlags.Public | BindingFlags.Static);
			if (pis != null)
			{
				foreach (PropertyInfo pi in pis)
				{
					if (pi.CanRead && !pi.CanWrite && pi.PropertyType == typeof(string))
					{
						object metadata = MetaDataAttribute.GetMetaData(pi.GetCustomAttributes(false));
						if (metadata == null || MetaDataAttribute.IsLocalizationNotDiscovered(metadata))
							continue;

						string displayText = metadata == null ? string.Empty : MetaDataAttribute.GetDisplayText(metadata);
						string defaultValue = pi.GetValue(null, null) as string;
						StringPropertyNode spd = new StringPropertyNode(assembly, type, pi.Name, defaultValue, displayText);
						Add(spd);
					}
				}
			}

			Type[] types = type.GetNestedTypes(BindingFlags.Public | BindingFlags.Static);
			if (types != null)
			{
				foreach (Type t in types)
				{
					TypeNode lg = new TypeNode(assembly, t.Name);
					lg.GetChildren().AddStaticStrings(lg, t);
					if (lg.GetChildren().Count > 0)
						Add(lg);
				}
			}
		}

		/// <summary>
		/// Finds item by its name.
		/// </summary>
		/// <param name="name">Full name of collection item separated by dots.</param>
		public ResourceNode FindByPath(string name)
		{
			string[] parts = name.Split('.');
			NodeList parentCollection = this;
			// Every segment but the last must resolve to a TypeNode (FieldNode and ControlNode
			// qualify); a missing segment or a leaf in the middle ends the search with null.
			for (int i = 0; i < parts.Length - 1; i++)
			{
				TypeNode item = parentCollection.FindChild(parts[i]) as TypeNode;
				if (item == null)
					return null;
				parentCollection = item.GetChildren();
			}
			// The last segment may name any node; a name without dots skips the loop and is looked
			// up here directly.
			return parentCollection.FindChild(parts[parts.Length - 1]);
		}

		/// <summary>
		/// Finds item by its name.
		/// </summary>
		/// <param name="name">Name must to be in the collection to be found.</param>
		public ResourceNode FindChild(string name)
		{
			// Linear scan that returns the first node whose name matches exactly and
			// case-sensitively, so later duplicates are never reached.
			foreach (ResourceNode item in this)
			{
				if (item.Name == name)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Collects string properties.
		/// </summary>
		public void CollectStrings(List<StringPropertyNode> changedProperties)
		{
			foreach (ResourceNode item in this)
			{
				item.CollectStrings(changedProperties);
			}
		}

		/// <summary>
		/// Checks whether is there any changed property in the collection.
		/// </summary>
		public bool HasChanges()
		{
			foreach (ResourceNode item in this)
			{
				if (item.HasChanges())
					return true;
			}
			return false;
		}
		
		#endregion Internal
	}
	#endregion NodeList

	#region StringPropertyNode
	/// <summary>
	/// Describes string property in the assembly
	/// </summary>
	internal class StringPropertyNode : ResourceNode
	{
		#region Private fields

		/// <summary>
		/// Holds the property's original default value; GetValue turns null into an empty string.
		/// </summary>
		private string imageKey;
		/// <summary>
		/// One entry per culture; LocalizationDocument adds and removes them as cultures are
		/// loaded, added or removed.
		/// </summary>
		EntryCollection changedStrings = new EntryCollection();

		#endregion Private fields

		public StringPropertyNode(ResourceNode parent, Type type, string aName, string originalValue, string displayText)
			: base(parent, type, aName, displayText)
		{
			this.imageKey = originalValue;
		}

		public override void CollectStrings(List<StringPropertyNode> changedProperties)
		{
			// Leaves add themselves, so collecting from the root flattens the tree into every
			// string property in depth-first order.
			changedProperties.Add(this);
		}

		public EntryCollection GetEntries()
		{
			return changedStrings;
		}

		/// <summary>
		/// Gets default property value.
		/// </summary>
		public string GetValue()
		{
			return imageKey ?? string.Empty;
		}

		/// <summary>
		/// True when any culture's entry has the Changed flag set.
		/// </summary>
		public override bool HasChanges()
		{
			foreach (LocalizedEntry str in changedStrings)
			{
				if ((str.GetFlags() & LocalizationFlags.Changed) != 0)
					return true;
			}
			return false;
		}

		public override Image GetIcon()
		{
			return MetaDataAttribute.GetImageList().Images[1];
		}
	}
	#endregion StringPropertyNode

	#region LocalizedEntry

	/// <summary>
	/// Contains a localized value of a string property for one culture.
	/// </summary>
	internal class LocalizedEntry
	{
		/// <summary>
		/// The culture session this entry belongs to; its Id and Order counters are adjusted here
		/// and by EntryCollection.AddEntry.
		/// </summary>
		private LocaleEntry parentSession;
		private string value;
		private LocalizationFlags state;

		public LocalizedEntry(LocaleEntry parentSession, string value)
		{
			this.parentSession = parentSession;
			this.value = value;
			this.state = LocalizationFlags.None;
		}

		/// <summary>
		/// Creates an entry with no text of its own, flagged Primary, as AddCulture does for a
		/// newly added culture.
		/// </summary>
		public LocalizedEntry(LocaleEntry parentSession)
		{
			this.parentSession = parentSession;
			this.state = LocalizationFlags.Primary;
		}

		public LocaleEntry GetOwner()
		{
			return parentSession;
		}

		public string GetText()
		{
			return value ?? string.Empty;
		}

		/// <summary>
		/// Setting the same text does nothing; otherwise the entry is flagged Changed, and a
		/// Primary entry getting its first text also raises its session's Order, as AddEntry does
		/// for entries that arrive with text.
		/// </summary>
		public void SetText(string str)
		{
			if (this.value == str)
				return;
			
			this.value = str;
			// Only a state exactly equal to Primary counts; once Changed is added the state no
			// longer equals Primary, so later edits do not raise Order again.
			if (state == LocalizationFlags.Primary)
				parentSession.Order++;
			SetFlags(this.GetFlags() | LocalizationFlags.Changed);
		}

		public LocalizationFlags GetFlags()
		{
			return state;
		}

		/// <summary>
		/// Keeps the session's Id equal to its number of Changed entries: Id rises when the Changed
		/// bit turns on and falls when it turns off, and other bit changes leave it alone.
		/// </summary>
		public void SetFlags(LocalizationFlags newState)
		{
			if (state == newState)
				return;
			
			if (((int)state & (int)LocalizationFlags.Changed) != ((int)newState & (int)LocalizationFlags.Changed))
			{
				if ((state & LocalizationFlags.Changed) != 0)
					parentSession.Id--;
				else
					parentSession.Id++;
			}
			
			state = newState;
			
		}
	}
	
	#endregion LocalizedEntry

	#region EntryCollection
	/// <summary>
	/// Contains the localized values of a string property, one per culture.
	/// </summary>
	internal class EntryCollection : List<LocalizedEntry>
	{
		/// <summary>
		/// Compares cultures with ==, which for CultureInfo is reference equality, so the same
		/// instance held by the LocaleEntry must be passed; returns -1 when absent.
		/// </summary>
		public int IndexOfCulture(CultureInfo culture)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].GetOwner().Culture == culture)
					return i;
			}
			return -1;
		}

		public LocalizedEntry FindEntry(CultureInfo culture)
		{
			int ind = IndexOfCulture(culture);
			if (ind != -1)
				return this[ind];
			return null;
		}

		public void RemoveCulture(CultureInfo culture)
		{
			int ind = IndexOfCulture(culture);
			if (ind != -1)
				this.RemoveAt(ind);
		}

		/// <summary>
		/// Appends the entry and brings the owner's counters in line: Id counts Changed entries,
		/// and Order counts entries that are not just Primary, such as one read from a resx file
		/// with flags None.
		/// </summary>
		public void AddEntry(LocalizedEntry item)
		{
			this.Add(item);
			if ((item.GetFlags() & LocalizationFlags.Changed) != 0)
				item.GetOwner().Id++;
			if (item.GetFlags() != LocalizationFlags.Primary)
				item.GetOwner().Order++;
		}
	}
	#endregion EntryCollection

	#region TypeNode

	/// <summary>
	/// Inner node whose children form a NodeList; FindByPath only walks through nodes of this class
	/// and its subclasses.
	/// </summary>
	internal class TypeNode : ResourceNode
	{
		private NodeList items = new NodeList();
		
		public TypeNode(ResourceNode parent, string name)
			: base(parent, name)
		{
		}

		public override void CollectStrings(List<StringPropertyNode> changedProperties)
		{
			items.CollectStrings(changedProperties);
		}
		
		public NodeList GetChildren()
		{
			return items;
		}

		/// <summary>
		/// True as soon as any descendant string property has a changed entry.
		/// </summary>
		public override bool HasChanges()
		{
			foreach (ResourceNode item in items)
			{
				if (item.HasChanges())
					return true;
			}
			return false;
		}

		public override Image GetIcon()
		{
			return MetaDataAttribute.GetImageList().Images[0];
		}
	}

	/// <summary>
	/// Group node for the Forms branch; it differs from TypeNode only in its icon.
	/// </summary>
	internal class ControlNode : TypeNode
	{
		public ControlNode(ResourceNode parent, string name)
			: base(parent, name)
		{
		}

		public override Image GetIcon()
		{
			return MetaDataAttribute.GetImageList().Images[8];
		}
	}

	/// <summary>
	/// Group for a control type or one of its fields; it keeps that type to find an icon.
	/// </summary>
	internal class FieldNode : TypeNode
	{
		private Type type;

		public FieldNode(ResourceNode parent, string name, Type type)
			: base(parent, name)
		{
			this.type = type;
		}

		public Type GetFieldType()
		{
			return type;
		}

		/// <summary>
		/// Walks from the stored type up through its base classes, looking for an embedded bitmap
		/// named after the type's full name plus .bmp; if none is found before object, a shared
		/// fallback icon is used.
		/// </summary>
		public override Image GetIcon()
		{
			Type t;
			Stream stream = null;
			for (t = type; stream == null && t != typeof(object); t = t.BaseType)
			{
				stream = t.Assembly.GetManifestResourceStream(string.Format(@"{0}.bmp", t.FullName));
			}
			if (stream == null)
				return MetaDataAttribute.GetImageList().Images[7];
			return Image.FromStream(stream);
		}
		
		/// <summary>
		/// Keys the selected image by the stored type's full name instead of the node class, so
		/// each distinct type gets its own icon, added once.
		/// </summary>
		public override void RegisterImage(ImageList imageList, out string imageKey, out string selectedKey)
		{
			imageKey = this.Name;
			selectedKey = type.FullName;
			if (!imageList.Images.ContainsKey(selectedKey))
			{
				imageList.Images.Add(selectedKey, GetIcon());
			}
		}
	}
	
	#endregion TypeNode

	#region LocalizationDocument

	/// <summary>
	/// Root of the tree, named by a designer caption; GetFullPath stops below it, so its name never
	/// appears in resx keys, and it owns the list of culture sessions.
	/// </summary>
	internal class LocalizationDocument : TypeNode
	{
		#region Private fields

		private LocaleList sessions = new LocaleList();

		#endregion Private fields

		#region Constructors & destructors

		public LocalizationDocument()
			: base(null, DesignLocalizationStrings.StringsDesigner.AllStringsCaption)
		{
		}

		#endregion Constructors & destructors

		#region Methods

		/// <summary>
		/// Creates a session for the culture taken from the file name and attaches an entry to each
		/// leaf whose key resolves to a StringPropertyNode; unresolved keys and non-string values
		/// are ignored. Failures go to a message box and are not rethrown, and the session stays
		/// added even then.
		/// </summary>
		private void LoadResXStrings(string filename)
		{
			try
			{
				CultureInfo culture = MetaDataAttribute.GetCultureByFileName(filename);
				LocaleEntry session = new LocaleEntry(culture, 0, 0);
				sessions.Add(session);
				using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
				using (ResXResourceReader reader = new ResXResourceReader(fs))
				{
					foreach (System.Collections.DictionaryEntry entry in reader)
					{
						string value = entry.Value as string;
						string name = entry.Key as string;
						if (value != null && name != null)
						{
							StringPropertyNode spd = GetChildren().FindByPath(name) as StringPropertyNode;
							if (spd != null)
							{
								spd.GetEntries().AddEntry(new LocalizedEntry(session, value));
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(DesignLocalizationStrings.Localizer.LoadResXStringsException, filename, ex.Message), 
					DesignLocalizationStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Saves all changed strings to corresponding files.
		/// </summary>
		public bool SaveAll(ReferenceResourceInfo sls, ProjectLocalizationSource file)
		{
			// A tree with no string properties has nothing to write, which counts as success.
			List<StringPropertyNode> propsCollection = new List<StringPropertyNode>();
			GetChildren().CollectStrings(propsCollection);
			if (propsCollection.Count == 0)
				return true;

			// Ensures the project folder for the resources exists; its file name is the directory
			// prefix for every resx file written below.
			ProjectItem rootItem = default(ProjectItem);
			file.FindOrCreateFolder(true, ref rootItem);
			string folder = rootItem.FileName;

			// Resource writers by culture.
			Dictionary<CultureInfo, ResxFileWriter> mis = new Dictionary<CultureInfo, ResxFileWriter>();
			// Starts true and turns false when a file is refused or fails to save; the project is
			// saved, and true returned, only if it stays true.
			bool error = true;
			try
			{
				CultureInfo culture;
				string fileName;
				ProjectItem nestedItem;
				foreach (StringPropertyNode spd in propsCollection)
				{
					foreach (LocalizedEntry str in spd.GetEntries())
					{
						// Entries exactly equal to Primary have no text of their own and are
						// skipped; every other entry is written, changed or not, so each culture's
						// file is rewritten in full.
						if (str.GetFlags() != LocalizationFlags.Primary)
						{
							culture = str.GetOwner().Culture;
							fileName = sls.GetResourceFileName(culture);
							// One writer per culture, created at the first entry of that culture
							// and linked to an existing project item whose file name matches
							// case-insensitively, if any; ProjectItems is indexed from 1.
							if (!mis.ContainsKey(culture))
							{
								nestedItem = default(ProjectItem);
								int itemCount = rootItem.ProjectItems.Count;
								for (int index = 1; index <= itemCount; index++)
								{
									ProjectItem item = rootItem.ProjectItems[index];
									if (Path.GetFileName(item.FileName).ToLower() == fileName.ToLower())
									{
										nestedItem = item;
										break;
									}
								}
								mis[culture] = new ResxFileWriter(folder + fileName, nestedItem);
							}
							mis[culture].AddResource(spd.GetFullPath(), str.GetText());
							LocalizedEntry localized = str;
							// Reduces the flags to just the Changed bit, then clears that too, so
							// every written entry ends with no flags; clearing Changed through
							// SetFlags lowers the session's Id.
							LocalizationFlags changed = str.GetFlags() & LocalizationFlags.Changed;
							localized.SetFlags(changed);
							if (changed != 0)
							{
								str.SetFlags(str.GetFlags() & ~LocalizationFlags.Changed);
								str.SetFlags(str.GetFlags() & ~LocalizationFlags.Primary);
							}
						}
					}
				}
				foreach (ResxFileWriter saveState in mis.Values)
				{
					// Generate must run before SaveToFile so the resx content is complete in the
					// memory buffer.
					saveState.GenerateResx();

					try
					{
						FileAttributes oldAttributes = FileAttributes.Normal;
						if (File.Exists(saveState.GetFileName()))
						{
							oldAttributes = File.GetAttributes(saveState.GetFileName());

							// there is read-only attribute
							if ((oldAttributes & FileAttributes.ReadOnly) != 0)
							{
								// The user may clear the read-only attribute to allow the write;
								// declining skips this file and marks the save as failed.
								if (MessageBox.Show(
									string.Format(DesignLocalizationStrings.RootResourceGroup.ReadOnlyFile, saveState.GetFileName()),
									DesignLocalizationStrings.Question,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Question) == DialogResult.Yes)
								{
									File.SetAttributes(saveState.GetFileName(), oldAttributes & (~FileAttributes.ReadOnly));
								}
								else
								{
									error = false;
									continue;
								}
							}
						}

						saveState.SaveToFile();

						// A read-only attribute cleared above is put back after writing.
						if ((oldAttributes & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(saveState.GetFileName(), oldAttributes);
						}
					}
					catch (Exception ex)
					{
						error = false;
						MessageBox.Show(
							string.Format(DesignLocalizationStrings.RootResourceGroup.Errors.SaveToFile, saveState.GetFileName(), ex.Message),
							DesignLocalizationStrings.Error, MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						continue;
					}
					// add new file to the project if new file is created
					if (!saveState.GetProjectItem().Initialized)
					{
						// A writer with no matching existing item wrote a new file, so a copy of
						// it is added to the project.
						rootItem.ProjectItems.AddFromFileCopy(saveState.GetFileName());
					}
				}
				// remove dead references
				int omi = 1;
				// Removes project items that look like resource files for a culture that got no
				// writer in this save; the index is not advanced after a removal because the next
				// item moves into that slot.
				while (omi <= rootItem.ProjectItems.Count)
				{
					ProjectItem projectItem = rootItem.ProjectItems[omi];
					string fn = projectItem.FileName;
					if (fn == null)
					{
						omi++;
						continue;
					}

					CultureInfo fileCulture;
					if (sls.IsMatchingResourceName(fn, out fileCulture))
					{
						if (!mis.ContainsKey(fileCulture))
						{
							projectItem.Remove();
							continue;
						}
					}
					omi++;
				}
				// save the project
				if (error)
					file.GetProject().Save();
				return error;
			}
			finally
			{
				// Writers are disposed even when saving throws, which also disposes their project
				// items.
				foreach(CultureInfo ci in mis.Keys)
					mis[ci].Dispose();
			}
		}

		/// <summary>
		/// Rebuilds everything from scratch; the tree must be complete before resx files are read,
		/// because each key is resolved against it.
		/// </summary>
		public void LoadForms(ReferenceResourceInfo sls, ProjectLocalizationSource file)
		{
			// Clear the tree and the sessions.
			GetChildren().Clear();
			sessions.Clear();

			// Add new eleements to the tree.
			GetChildren().AddStaticStrings(this, sls.GetResourceType());

			ControlNode formsGroup = new ControlNode(this, "Forms");
			Type[] types = sls.GetAssembly().GetTypes();
			foreach (Type ft in types)
			{
				// Every Control-derived type in the assembly is offered, and AddControlType skips
				// those without metadata or a parameterless constructor.
				if (typeof(Control).IsAssignableFrom(ft))
				{
					formsGroup.GetChildren().AddControlType(formsGroup, ft, sls.GetResourceType());
				}
			}
			if(formsGroup.GetChildren().Count > 0)
				GetChildren().Add(formsGroup);

			// Load strings.
			if (file != null)
			{
				List<string> fileNames = file.GetLocalizedFilePaths(sls);
				if (fileNames != null)
					foreach (string fileName in fileNames)
						LoadResXStrings(fileName);
			}
		}
		
		/// <summary>
		/// Does nothing for a culture already present; otherwise adds a session and gives each
		/// string property an empty Primary entry for it.
		/// </summary>
		public void AddCulture(CultureInfo culture)
		{
			if (sessions.IndexOfCulture(culture) != -1)
				return;

			LocaleEntry session = new LocaleEntry(culture, 0, 0);
			sessions.Add(session);
			List<StringPropertyNode> sps = new List<StringPropertyNode>();
			GetChildren().CollectStrings(sps);
			foreach (StringPropertyNode spd in sps)
			{
				spd.GetEntries().AddEntry(new LocalizedEntry(session));
			}
		}

		/// <summary>
		/// Removes the session and the culture's entry from every string property; an unknown
		/// culture is ignored.
		/// </summary>
		public void RemoveCulture(CultureInfo culture)
		{
			int ind = sessions.IndexOfCulture(culture);
			if (ind == -1)
				return;

			sessions.RemoveAt(ind);

			List<StringPropertyNode> sps = new List<StringPropertyNode>();
			GetChildren().CollectStrings(sps);
			foreach (StringPropertyNode spd in sps)
			{
				spd.GetEntries().RemoveCulture(culture);
			}
		}

		#endregion Methods
		
		#region Public methods

		public LocaleList GetCultures()
		{
			return sessions;
		}
		
		#endregion Public methods

		#region ResxFileWriter

		/// <summary>
		/// Saves strings to resx file.
		/// </summary>
		private class ResxFileWriter : IDisposable
		{
			/// <summary>
			/// Resources are buffered in a memory stream, and the target file is opened only in
			/// SaveToFile.
			/// </summary>
			public ResxFileWriter(string fileName, ProjectItem matchingItem)
			{
				this.fileName = fileName;
				this.matchingItem = matchingItem;
				stream = new MemoryStream();
				writer = new ResXResourceWriter(stream);
			}
			
			private ProjectItem matchingItem;
			private MemoryStream stream;
			private ResXResourceWriter writer;
			private string fileName;
			
			public void GenerateResx()
			{
				writer.Generate();
			}

			/// <summary>
			/// Disposes the linked project item as well as the writer and buffer; nulling the
			/// fields makes a second call skip those two.
			/// </summary>
			public void Dispose()
			{
				matchingItem.Dispose();
				if (writer != null)
				{
					writer.Dispose();
					writer = null;
				}
				if (stream != null)
				{
					stream.Dispose();
					stream = null;
				}
			}

			public void AddResource(string name, string value)
			{
				writer.AddResource(name, value);
			}

			/// <summary>
			/// Saves to file.
			/// </summary>
			public void SaveToFile()
			{
				// Rewinds the buffer filled by GenerateResx and copies it over the target file,
				// replacing any existing content.
				stream.Seek(0, SeekOrigin.Begin);
				using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				{
					StreamCopier.CopyStream(stream, fs);
				}
			}

			public string GetFileName()
			{
				return fileName;
			}

			public ProjectItem GetProjectItem()
			{
				return matchingItem;
			}
		}

		#endregion ResxFileWriter
	}
	#endregion LocalizationDocument
}

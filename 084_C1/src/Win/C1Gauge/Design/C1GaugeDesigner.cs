/*
 * Supplies the design-time behaviour of a C1Gauge control in the Windows Forms designer. It offers
 * verbs and smart-tag actions that open item, shape and gauge editors, load or save XML, and reset
 * the control, and it wraps each modifying action in a designer transaction. The control's status
 * display is suppressed while any dialog is open. Selection changes drive a swap of the host's
 * standard edit commands for gauge-specific ones when only child gauges are selected, and for a
 * chained paste when the control alone is selected. A static table keyed by the root component
 * records which designer made the swap and which commands to put back. Copy serializes the
 * selected child gauges, prefixed by a count, into a private clipboard format, and paste accepts
 * only bytes equal to that last copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using C1.Win.C1Gauge;
using C1.Shared.Design.C1Gauge;
using C1.Util.Localization;
using System.Xml;

namespace C1.Win.C1Gauge.Design
{
	/// <summary>
	/// Implements ITypeDescriptorContext and IWindowsFormsEditorService so it can pass itself as
	/// both context and service provider to CollectionEditor.EditValue. The editor's change
	/// notifications then come back through _editedProp and _docPane.
	/// </summary>
	public class C1GaugeDesigner : ControlDesigner, ITypeDescriptorContext, IWindowsFormsEditorService
	{
		/// <summary>
		/// Standard designer component format. When OnPaste finds it on the clipboard, it hands the
		/// paste to the wrapped standard command instead of pasting gauges.
		/// </summary>
		internal const string ComponentsClipboardFormat = "CF_DESIGNERCOMPONENTS_V2";
		/// <summary>
		/// Private format under which OnCopy places serialized child gauges; PasteCommand is
		/// enabled only while the clipboard holds it.
		/// </summary>
		internal const string GaugesClipboardFormat = "CF_DESIGNERC1GAUGES";

		private C1Gauge _gauge;
		/// <summary>
		/// Property a collection editor is currently working on. It is returned as the context's
		/// PropertyDescriptor and passed to TryBeginChange and NotifyComponentChanged, and it stays
		/// set after the editor closes until the next edit or Dispose.
		/// </summary>
		private PropertyDescriptor _editedProp;
		/// <summary>
		/// Stays null when the component is inherited read-only or Create returns null; every verb
		/// checks it before doing anything.
		/// </summary>
		private GaugeDesignContext _docPane;
		private DesignerVerb _editVerb;
		private Adorner _gaugeAdorner;
		private PasteCommand _pasteCommand;
		private ChainedPasteCommand _chainedPasteCommand;
		private MenuCommand _deleteCommand;
		private MenuCommand _copyCommand;
		private MenuCommand _cutCommand;
		private MenuCommand _keyCancelCommand;
		private BringToFrontCommand _bringForward;
		private SendToBackCommand _sendBack;
		/// <summary>
		/// Static, so it is shared by all designer instances. OnDelete sets it only around its own
		/// selection reset, so ISelectionService_SelectionChanged ignores that one event.
		/// </summary>
		private static bool _suppressSelectionChange;
		/// <summary>
		/// Static bytes of the most recent OnCopy in this process. IsOwnCopy compares clipboard
		/// data against it, so gauge data not produced by that copy is never pasted.
		/// </summary>
		private static byte[] _copiedData;

		/// <summary>
		/// Element-wise comparison that also requires equal length. It returns false when nothing
		/// has been copied yet.
		/// </summary>
		private static bool IsOwnCopy(byte[] data)
		{
			byte[] own = _copiedData;
			return own != null && own.SequenceEqual(data);
		}

		#region Table of components

		/// <summary>
		/// Keyed by the host's root component rather than by each gauge, so every gauge designer on
		/// the same design surface shares one record and only one of them can own the swapped
		/// commands at a time.
		/// </summary>
		private static Dictionary<IComponent, DesignerCommandState> _cptable = new Dictionary<IComponent, DesignerCommandState>();

		/// <summary>
		/// Holds the host's original commands while they are replaced, plus the designer that
		/// replaced them (Owner). The two flags track the edit-command swap and the paste-only swap
		/// independently.
		/// </summary>
		internal class DesignerCommandState
		{
			internal C1GaugeDesigner Owner;
			internal MenuCommand PasteCommand;
			internal MenuCommand DeleteCommand;
			internal MenuCommand CopyCommand;
			internal MenuCommand CutCommand;
			internal MenuCommand EscapeCommand;
			internal MenuCommand BringToFrontCommand;
			internal MenuCommand SendToBackCommand;
			internal bool EditCommandsReplaced;
			internal bool PasteCommandReplaced;

			/// <summary>
			/// Undoes HideDelCommand. The commands removed are read from the given designer's
			/// fields, so it must be the designer that added them, which callers ensure by checking
			/// Owner.
			/// </summary>
			internal void RestoreEditCommands(C1GaugeDesigner designer, IMenuCommandService cs)
			{
				// No-op when nothing was swapped, so callers may call it unconditionally.
				if (!EditCommandsReplaced) return;

				// remove our commands
				cs.RemoveCommand(designer._pasteCommand);
				cs.RemoveCommand(designer._deleteCommand);
				cs.RemoveCommand(designer._copyCommand);
				cs.RemoveCommand(designer._cutCommand);
				cs.RemoveCommand(designer._keyCancelCommand);
				cs.RemoveCommand(designer._bringForward);
				cs.RemoveCommand(designer._sendBack);

				// add olds back
				cs.AddCommand(DeleteCommand);
				// Each saved original is nulled once re-added so the record holds nothing stale
				// before the next swap saves new ones.
				DeleteCommand = null;
				cs.AddCommand(CutCommand);
				CutCommand = null;
				cs.AddCommand(CopyCommand);
				CopyCommand = null;
				cs.AddCommand(PasteCommand);
				PasteCommand = null;
				cs.AddCommand(EscapeCommand);
				EscapeCommand = null;
				cs.AddCommand(BringToFrontCommand);
				BringToFrontCommand = null;
				cs.AddCommand(SendToBackCommand);
				SendToBackCommand = null;

				EditCommandsReplaced = false;
				Owner = null;
			}

			/// <summary>
			/// Undoes HidePasteCommand by putting back the standard paste that the chained command
			/// was wrapping.
			/// </summary>
			internal void RestorePasteCommand(C1GaugeDesigner designer, IMenuCommandService cs)
			{
				if (!PasteCommandReplaced) return;

				// remove our command and put the Windows.Forms-implemented one back
				ChainedPasteCommand oldPaste = designer._chainedPasteCommand;
				cs.RemoveCommand(oldPaste);
				cs.AddCommand(oldPaste.GetWrappedCommand());
				// Detaches the wrapped command so the chained one no longer forwards to the
				// restored original.
				oldPaste.SetWrappedCommand(null);

				PasteCommandReplaced = false;
				Owner = null;
			}
		}

		#endregion

		#region Table manager

		/// <summary>
		/// Looks up the record for the host's root component, creating and storing one on first
		/// use. Returns null only when the host has no root component; _docPane must be non-null.
		/// </summary>
		private DesignerCommandState GetComponentData()
		{
			DesignerCommandState cdata = null;
			IComponent gauge = _docPane.GetDesignerHost().RootComponent;
			if (gauge != null && !_cptable.TryGetValue(gauge, out cdata))
			{
				cdata = new DesignerCommandState();
				_cptable.Add(gauge, cdata);
			}
			return cdata;
		}


		#endregion

		#region Overrides of ComponentDesigner


		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The <see cref="T:System.ComponentModel.IComponent"/> to associate with the designer.</param>
		public override void Initialize(IComponent component)
		{
			// Gauge events are hooked before base initialization; HotElementChanged is what later
			// enables the launch verb.
			_gauge = (C1Gauge)component;
			_gauge.LaunchEditor += new EventHandler(C1GaugeDesigner_LaunchEditor);
			_gauge.HotElementChanged += new EventHandler(_gauge_HotElementChanged);
			_gauge.StatusSuppressed += new EventHandler(_gauge_StatusSuppressed);

			base.Initialize(component);

			// Inherited read-only controls get no adorner, verbs or selection handler, leaving
			// _docPane null. That disables the verbs and skips Dispose cleanup.
			if (InheritanceAttribute != InheritanceAttribute.InheritedReadOnly)
			{
				_docPane = GaugeDesignContext.Create(_gauge, this);
				if (_docPane != null)
				{
					// One adorner carries the mover, selection and status glyphs, all sharing the
					// same _docPane.
					_gaugeAdorner = new Adorner();
					_docPane.GetBehaviorService().Adorners.Add(_gaugeAdorner);
					_gaugeAdorner.Glyphs.Add(new MoverGlyph(_docPane));
					_gaugeAdorner.Glyphs.Add(new GaugeSelectionGlyph(_docPane));
					_gaugeAdorner.Glyphs.Add(new StatusGlyph(_docPane));

					_docPane.GetSelectionService().SelectionChanged += new EventHandler(ISelectionService_SelectionChanged);

					// The launch verb starts disabled and is toggled by _gauge_HotElementChanged
					// according to whether the gauge has a hot element.
					_editVerb = new DesignerVerb(ControlLocalizer.GetText("Launch Item Editor"), new EventHandler(C1GaugeDesigner_LaunchEditor));
					Verbs.Add(_editVerb);
					_editVerb.Enabled = false;
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Add New Gauge"), new EventHandler(AddNewGauge2)));
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Edit Face Shapes"), new EventHandler(EditFaceShapes2)));
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Edit Cover Shapes"), new EventHandler(EditCoverShapes2)));
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Edit Gauges"), new EventHandler(EditGauges2)));
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Load From Template"), new EventHandler(LoadFromTemplate)));
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Save To XML File"), new EventHandler(SaveToXmlFile)));
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Load Appearance"), new EventHandler(LoadAppearance)));
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Save Appearance"), new EventHandler(SaveAppearance)));
					// The doubled ampersand makes the menu text show a literal ampersand instead
					// of an access key.
					Verbs.Add(new DesignerVerb(ControlLocalizer.GetText("Clear && Reset"), new EventHandler(ClearAndReset2)));
				}
			}
		}

		private void _gauge_HotElementChanged(object sender, EventArgs e)
		{
			if (_editVerb != null)
			{
				// Enabled exactly while HotElement is non-null, matching the null check in
				// C1GaugeDesigner_LaunchEditor.
				_editVerb.Enabled = _gauge.HotElement != null;
			}
		}

		private void _gauge_StatusSuppressed(object sender, EventArgs e)
		{
			// Clears the status text held by _docPane when the gauge reports that its status is
			// suppressed.
			_docPane.SetStatusText(null);
		}

		/// <summary>
		/// Used to perform initialization actions on a component in response to being added to a design surface.
		/// </summary>
		/// <param name="defaultValues">A <see cref="T:System.Collections.IDictionary"/> containing initial property values for the component.</param>
		public override void InitializeNewComponent(IDictionary defaultValues)
		{
			// After base initialization, a newly dropped control offers the gauge gallery; if the
			// gallery returns null, the control is left without an added gauge.
			base.InitializeNewComponent(defaultValues);

			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));

			C1GaugeBase newGauge = GaugeGalleryForm.SelectGauge(host);
			if (newGauge != null)
			{
				_gauge.Gauges.Add(newGauge);
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Design.ComponentDesigner"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Cleanup runs only when Initialize created _docPane, since the adorner and handler
			// exist only then.
			if (disposing && _docPane != null)
			{
				DesignerCommandState cpdata = GetComponentData();
				if (cpdata != null)
				{
					// Only the owning designer restores. Another designer would remove commands it
					// never added and put back originals it never saved.
					if (object.ReferenceEquals(this, cpdata.Owner))
					{
						cpdata.RestoreEditCommands(this, _docPane.GetMenuCommandService());
						cpdata.RestorePasteCommand(this, _docPane.GetMenuCommandService());
					}
				}

				_pasteCommand = null;
				_chainedPasteCommand = null;
				_deleteCommand = null;
				_copyCommand = null;
				_cutCommand = null;
				// Removal uses a new delegate with the same target and method, which delegate
				// equality treats as the one added in Initialize.
				_docPane.GetBehaviorService().Adorners.Remove(_gaugeAdorner);
				_docPane.GetSelectionService().SelectionChanged -= new EventHandler(ISelectionService_SelectionChanged);
				_docPane = null;
				_editedProp = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets the components that are associated with the component managed by the designer.
		/// </summary>
		public override ICollection AssociatedComponents
		{
			get
			{
				// this prevents children gauges from appearing on the component tray
				ArrayList components = null;
				// Reports only sited child gauges; when none is sited, the base answer is returned
				// instead of an empty list.
				foreach (C1GaugeBase gauge in _gauge.Gauges)
				{
					if (gauge.Site != null)
					{
						if (components == null)
							components = new ArrayList();
						components.Add(gauge);
					}
				}
				if (components == null)
					return base.AssociatedComponents;
				return components;
			}
		}

		/// <summary>
		/// Gets the collection of <see cref="T:System.ComponentModel.Design.DesignerActionList"/> objects assigned to this designer.
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				// This designer's actions come first, followed by any lists the base designer
				// supplies.
				DesignerActionListCollection actionLists = new DesignerActionListCollection();
				actionLists.Add(new C1GaugeContainerActionList(this));
				actionLists.AddRange(base.ActionLists);

				return actionLists;
			}
		}

		/// <summary>
		/// Performs the default action for this designer.
		/// </summary>
		public override void DoDefaultAction()
		{
			// Double-clicking opens the item editor only when the hot element is the control
			// itself, not one of its parts.
			if (object.ReferenceEquals(_gauge.HotElement, _gauge))
			{
				C1GaugeDesigner_LaunchEditor(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Opens GaugeItemEditor on the current hot element inside a transaction. The transaction
		/// is committed if the editor reports HasChanges and cancelled otherwise, so an unchanged
		/// edit leaves no undo entry.
		/// </summary>
		private void C1GaugeDesigner_LaunchEditor(object sender, EventArgs e)
		{
			object hot = _gauge.HotElement;

			if (_docPane != null && hot != null)
			{
				_docPane.HideActionUi();

				if (_docPane.IsInRunMode())
				{
					MessageBox.Show(ControlLocalizer.GetText("Unable to modify C1Gauge while the debugger is running."), ControlLocalizer.GetText("Gauge Item Editor"));
					return;
				}

				// Processes pending window messages before the modal editor opens.
				System.Windows.Forms.Application.DoEvents();
				SuppressStatus(true);
				try
				{
					GaugeItemEditor gaugeEditor = new GaugeItemEditor();
					// Controls are named by _docPane's display name; any other hot element is
					// named by its ToString.
					string name = hot is Control ? _docPane.GetDisplayName() : hot.ToString();
					gaugeEditor.Initialize(hot, name, _docPane.GetChangeService(), this);

					DesignerTransaction transaction = null;
					try
					{
						transaction = _docPane.GetDesignerHost().CreateTransaction(string.Format(ControlLocalizer.GetText("Modify {0}"), name));

						gaugeEditor.ShowDialog();
						if (gaugeEditor.HasChanges)
							transaction.Commit();
						else
							transaction.Cancel();
						// Cleared after Commit or Cancel so the catch block cannot cancel a
						// finished transaction.
						transaction = null;
					}
					catch (Exception ex)
					{
						if (transaction != null)
							transaction.Cancel();
						DisplayError(ex);
					}

					gaugeEditor.Dispose();
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}

		/// <summary>
		/// Adds a gallery-chosen gauge without a DesignerTransaction. It brackets the addition with
		/// TryBeginChange and NotifyComponentChanged on the Gauges property and then selects the
		/// new gauge.
		/// </summary>
		internal void AddNewGauge2(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				if (_docPane.IsInRunMode())
				{
					MessageBox.Show(ControlLocalizer.GetText("Unable to modify C1Gauge while the debugger is running."), ControlLocalizer.GetText("Add New Gauge"));
					return;
				}

				// Without a Gauges property descriptor there is nothing to announce the change
				// against, so the action quietly does nothing.
				PropertyDescriptor gaugeProp = TypeDescriptor.GetProperties(_gauge).Find("Gauges", false);
				if (gaugeProp == null)
				{
					return;
				}

				SuppressStatus(true);
				try
				{
					C1GaugeBase newGauge = GaugeGalleryForm.SelectGauge(null); // does not need a host right now

					if (newGauge != null)
					{
						// Start a new transaction for the "Add".
						if (_docPane.TryBeginChange(gaugeProp) == false)
						{
							// the change was refused, so get rid of this new gauge and return
							newGauge.Dispose();
							return;
						}

						// The add happens only after TryBeginChange succeeded, so changing and
						// changed notifications stay paired around the mutation.
						_gauge.Gauges.Add(newGauge);
						_docPane.NotifyComponentChanged(gaugeProp);

						// select the new gauge now
						_docPane.GetSelectionService().SetSelectedComponents(new IComponent[] { newGauge }, SelectionTypes.Replace);
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Sets _editedProp before calling the editor so that this object, acting as context,
		/// reports changes against FaceShapes.
		/// </summary>
		internal void EditFaceShapes2(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				SuppressStatus(true);
				try
				{
					_editedProp = TypeDescriptor.GetProperties(_gauge).Find("FaceShapes", false);
					if (_editedProp != null)
					{
						CollectionEditor collectionEditor = _editedProp.GetEditor(typeof(UITypeEditor)) as CollectionEditor;
						collectionEditor.EditValue(this, this, _gauge.FaceShapes);
						// invokes one or more OnComponentChanged events (in handling input from
						// an arbitrary number of collection items, this is more than one-step undoable).
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Same flow as EditFaceShapes2 but for CoverShapes; _editedProp must be set first for the
		/// context callbacks to name the right property.
		/// </summary>
		internal void EditCoverShapes2(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				SuppressStatus(true);
				try
				{
					_editedProp = TypeDescriptor.GetProperties(_gauge).Find("CoverShapes", false);
					if (_editedProp != null)
					{
						CollectionEditor collectionEditor = _editedProp.GetEditor(typeof(UITypeEditor)) as CollectionEditor;
						collectionEditor.EditValue(this, this, _gauge.CoverShapes);
						// invokes one or more OnComponentChanged events (in handling input from
						// an arbitrary number of collection items, this is more than one-step undoable).
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Same flow for the Gauges collection; each collection-editor change reaches the context's
		/// OnComponentChanging and OnComponentChanged.
		/// </summary>
		internal void EditGauges2(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				SuppressStatus(true);
				try
				{
					_editedProp = TypeDescriptor.GetProperties(_gauge).Find("Gauges", false);
					if (_editedProp != null)
					{
						CollectionEditor collectionEditor = _editedProp.GetEditor(typeof(UITypeEditor)) as CollectionEditor;
						collectionEditor.EditValue(this, this, _gauge.Gauges);
						// invokes one or more OnComponentChanged events (in handling input from
						// an arbitrary number of collection items, this is more than one-step undoable).
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Loads the whole control from a chosen template inside a transaction. A null property in
		/// the change calls marks the whole component as changed, and any load error cancels the
		/// transaction and is shown.
		/// </summary>
		internal void LoadFromTemplate(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				if (_docPane.IsInRunMode())
				{
					MessageBox.Show(ControlLocalizer.GetText("Unable to modify C1Gauge while the debugger is running."), ControlLocalizer.GetText("Load C1Gauge From Template"));
					return;
				}

				SuppressStatus(true);
				try
				{
					XmlDocument doc = GaugeTemplateForm.ShowTemplateDialog(ElementSide.Middle, "C1Gauge");
					if (doc != null)
					{
						// start a transaction so that loading is put on the undo stack.
						DesignerTransaction t = _docPane.GetDesignerHost().CreateTransaction(string.Format(ControlLocalizer.GetText("Load {0} from XML file"), this._gauge.Name));
						// The transaction is created first so that a refused change can cancel it;
						// t is checked for null throughout.
						if (_docPane.TryBeginChange(null) == false)
						{
							if (t != null)
								t.Cancel();
							return;
						}

						try
						{
							_gauge.Load(doc);
							_docPane.NotifyComponentChanged(null);

							if (t != null)
								t.Commit();
						}
						catch (Exception ex)
						{
							if (t != null)
								t.Cancel();
							DisplayError(ex);
						}
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Writes the control to a file without a transaction, since saving does not modify the
		/// control; the suggested file name is the control's name.
		/// </summary>
		internal void SaveToXmlFile(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				SuppressStatus(true);
				try
				{
					using (SaveFileDialog saveDlg = new SaveFileDialog())
					{
						saveDlg.DefaultExt = ".xml";
						saveDlg.FileName = _gauge.Name;
						saveDlg.Filter = ControlLocalizer.GetText("XML files|*.xml|All files|*.*");
						saveDlg.Title = ControlLocalizer.GetText("Save C1Gauge To XML File");
						if (saveDlg.ShowDialog() == DialogResult.OK)
						{
							_gauge.Save(saveDlg.FileName);
						}
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Reads only the view part of the control from a file, using the same transaction, change
		/// and cancel pattern as LoadFromTemplate.
		/// </summary>
		internal void LoadAppearance(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				// One title string serves the run-mode message box, the open dialog and the
				// transaction description.
				string title = string.Format(ControlLocalizer.GetText("Load {0} View From XML File"), this._gauge.Name);
				if (_docPane.IsInRunMode())
				{
					MessageBox.Show(ControlLocalizer.GetText("Unable to modify C1Gauge while the debugger is running."), title);
					return;
				}

				SuppressStatus(true);
				try
				{
					using (OpenFileDialog openDlg = new OpenFileDialog())
					{
						openDlg.DefaultExt = ".xml";
						openDlg.Filter = ControlLocalizer.GetText("XML files|*.xml|All files|*.*");
						openDlg.Title = title;
						if (openDlg.ShowDialog() == DialogResult.OK)
						{
							DesignerTransaction t = _docPane.GetDesignerHost().CreateTransaction(title);
							if (_docPane.TryBeginChange(null) == false)
							{
								if (t != null)
									t.Cancel();
								return;
							}

							try
							{
								_gauge.LoadView(openDlg.FileName);
								_docPane.NotifyComponentChanged(null);

								if (t != null)
									t.Commit();
							}
							catch (Exception ex)
							{
								if (t != null)
									t.Cancel();
								DisplayError(ex);
							}
						}
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Saves the view to a file without a transaction; the suggested name is the control's name
		/// with the localized ".View" suffix appended.
		/// </summary>
		internal void SaveAppearance(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				SuppressStatus(true);
				try
				{
					using (SaveFileDialog saveDlg = new SaveFileDialog())
					{
						saveDlg.DefaultExt = ".xml";
						saveDlg.FileName = this._gauge.Name + ControlLocalizer.GetText(".View");
						saveDlg.Filter = ControlLocalizer.GetText("XML files|*.xml|All files|*.*");
						saveDlg.Title = string.Format(ControlLocalizer.GetText("Save {0} View To XML File"), this._gauge.Name);
						if (saveDlg.ShowDialog() == DialogResult.OK)
						{
							_gauge.SaveView(saveDlg.FileName);
						}
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}
		/// <summary>
		/// Asks for confirmation, then resets the control inside a transaction so the reset can be
		/// undone.
		/// </summary>
		internal void ClearAndReset2(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();

				string name = string.Format(ControlLocalizer.GetText("Resetting {0}"), this._gauge.Name);
				if (_docPane.IsInRunMode())
				{
					MessageBox.Show(ControlLocalizer.GetText("Unable to modify C1Gauge while the debugger is running."), name);
					return;
				}

				SuppressStatus(true);
				try
				{
					if (MessageBox.Show(string.Format(ControlLocalizer.GetText("Are you sure you want to reset the contents of {0}?"), this._gauge.Name), name, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						DesignerTransaction t = _docPane.GetDesignerHost().CreateTransaction(name);
						if (_docPane.TryBeginChange(null) == false)
						{
							if (t != null)
								t.Cancel();
							return;
						}
						try
						{
							_gauge.Reset();
							_docPane.NotifyComponentChanged(null);

							if (t != null)
								t.Commit();
						}
						catch (Exception ex)
						{
							if (t != null)
								t.Cancel();
							DisplayError(ex);
						}
					}
				}
				finally
				{
					SuppressStatus(false);
				}
			}
		}

		/// <summary>
		/// Unlike the other verbs, this runs even when _docPane is null; only hiding the action UI
		/// depends on it.
		/// </summary>
		internal void ShowAboutBox2(Object sender, EventArgs e)
		{
			if (_docPane != null)
			{
				_docPane.HideActionUi();
			}

			SuppressStatus(true);
			try
			{
				_gauge.ShowAboutBox();
			}
			finally
			{
				SuppressStatus(false);
			}
		}

		/// <summary>
		/// Every dialog-showing verb sets this to true beforehand and back to false in a finally
		/// block, so the flag is cleared even when a dialog throws.
		/// </summary>
		private void SuppressStatus(bool suppress)
		{
			_gauge.SuppressStatus = suppress;
		}

		#endregion

		#region selection management

		/// <summary>
		/// Rebuilds _docPane's list of selected child gauges and records whether this control
		/// itself is selected. It then either trims a mixed selection or swaps the edit and paste
		/// commands to match what is selected.
		/// </summary>
		private void ISelectionService_SelectionChanged(object sender, EventArgs e)
		{
			if (_docPane == null || _suppressSelectionChange) return;

			_docPane.HideActionUi();
			// The list belongs to _docPane and is cleared in place, so the glyphs and commands
			// that read it see the new selection.
			List<C1GaugeBase> selectedGauges = _docPane.GetGaugeBases();
			selectedGauges.Clear();

			ICollection selComps = _docPane.GetSelectionService().GetSelectedComponents();
			// Reset first, then set to true only if this very control is among the selected
			// components.
			_docPane.SetSuppressUpdates(false);

			foreach (IComponent c in selComps)
			{
				// Other C1Gauge controls, and child gauges owned by other controls, are ignored
				// here.
				if (c is C1Gauge)
				{
					if (object.ReferenceEquals(c, _gauge))
						_docPane.SetSuppressUpdates(true);
				}
				else
				{
					C1GaugeBase g = c as C1GaugeBase;
					if (g != null && object.ReferenceEquals(g.Owner, _gauge))
					{
						selectedGauges.Add(g);
					}
				}
			}

			_gaugeAdorner.Invalidate();

			// For a mixed selection, only this control's gauges are removed. Example: two child
			// gauges plus a button gives 2 ≠ 3, so both gauges are deselected, which raises this
			// handler again with zero gauges and takes the else path.
			if (selectedGauges.Count > 0 && selectedGauges.Count != selComps.Count)
			{
				IComponent[] toRemove = new IComponent[selectedGauges.Count];
				for (int i = 0; i < selectedGauges.Count; i++)
				{
					toRemove[i] = selectedGauges[i];
				}
				_docPane.GetSelectionService().SetSelectedComponents(toRemove, SelectionTypes.Remove);
			}
			else
			{
				DesignerCommandState cpdata = GetComponentData();
				// Acts only when no designer owns the swap or this one does, so two gauge
				// designers never interleave swaps in the shared record.
				if (cpdata != null && (cpdata.Owner == null || object.ReferenceEquals(this, cpdata.Owner)))
				{
					// showDel is true when every selected component is one of this control's
					// gauges; showOnePasteSpec is true when this control alone is selected. Both
					// cannot be true at once.
					bool showDel = selectedGauges.Count > 0 && selectedGauges.Count == selComps.Count;
					bool showOnePasteSpec = _docPane.IsSuppressUpdates() && selComps.Count == 1;
					// Whichever swap no longer applies is undone before the needed one is applied.
					if (!showDel)
					{
						cpdata.RestoreEditCommands(this, _docPane.GetMenuCommandService());
					}
					if (!showOnePasteSpec)
					{
						cpdata.RestorePasteCommand(this, _docPane.GetMenuCommandService());
					}

					// The flags stop a second swap, which would save this designer's own commands
					// as the originals.
					if (showDel && !cpdata.EditCommandsReplaced)
					{
						HideDelCommand(cpdata);
					}
					if (showOnePasteSpec && !cpdata.PasteCommandReplaced)
					{
						HidePasteCommand(cpdata);
					}
				}
			}
		}

		/// <summary>
		/// Saves and removes the host's seven standard editing commands, then installs this
		/// designer's replacements. The replacements are created once per designer and reused
		/// across later swaps.
		/// </summary>
		private void HideDelCommand(DesignerCommandState cpdata)
		{
			IMenuCommandService cs = _docPane.GetMenuCommandService();

			cpdata.DeleteCommand = cs.FindCommand(StandardCommands.Delete);
			cs.RemoveCommand(cpdata.DeleteCommand);

			cpdata.CutCommand = cs.FindCommand(StandardCommands.Cut);
			cs.RemoveCommand(cpdata.CutCommand);
			cpdata.CopyCommand = cs.FindCommand(StandardCommands.Copy);
			cs.RemoveCommand(cpdata.CopyCommand);
			cpdata.PasteCommand = cs.FindCommand(StandardCommands.Paste);
			cs.RemoveCommand(cpdata.PasteCommand);

			cpdata.EscapeCommand = cs.FindCommand(MenuCommands.KeyCancel);
			cs.RemoveCommand(cpdata.EscapeCommand);

			cpdata.BringToFrontCommand = cs.FindCommand(StandardCommands.BringToFront);
			cs.RemoveCommand(cpdata.BringToFrontCommand);
			cpdata.SendToBackCommand = cs.FindCommand(StandardCommands.SendToBack);
			cs.RemoveCommand(cpdata.SendToBackCommand);

			// _deleteCommand serves as the marker for all seven replacement commands, since they
			// are always created together.
			if (_deleteCommand == null)
			{
				_pasteCommand = new PasteCommand(this._docPane, new EventHandler(this.OnPaste));
				_deleteCommand = new MenuCommand(new EventHandler(this.OnDelete),
					StandardCommands.Delete);
				_copyCommand = new MenuCommand(new EventHandler(this.OnCopy),
					StandardCommands.Copy);
				_cutCommand = new MenuCommand(new EventHandler(this.OnCut),
					StandardCommands.Cut);
				_keyCancelCommand = new MenuCommand(new EventHandler(this.OnKeyCancel),
					MenuCommands.KeyCancel);

				_bringForward = new BringToFrontCommand(this._docPane, new EventHandler(this.OnBringForward));
				_sendBack = new SendToBackCommand(this._docPane, new EventHandler(this.OnSendBack));
			}

			cs.AddCommand(_pasteCommand);
			cs.AddCommand(_deleteCommand);
			cs.AddCommand(_copyCommand);
			cs.AddCommand(_cutCommand);
			cs.AddCommand(_keyCancelCommand);
			cs.AddCommand(_bringForward);
			cs.AddCommand(_sendBack);

			// Recording ownership lets Dispose and later selection changes restore through the
			// right designer.
			cpdata.EditCommandsReplaced = true;
			cpdata.Owner = this;
		}

		/// <summary>
		/// Replaces only the standard paste, wrapping it so that component data on the clipboard
		/// still reaches the original paste.
		/// </summary>
		private void HidePasteCommand(DesignerCommandState cpdata)
		{
			IMenuCommandService cs = _docPane.GetMenuCommandService();
			MenuCommand stdPaste = cs.FindCommand(StandardCommands.Paste);
			cs.RemoveCommand(stdPaste);

			if (_chainedPasteCommand == null)
			{
				_chainedPasteCommand = new ChainedPasteCommand(this._docPane, new EventHandler(this.OnPaste));
			}

			_chainedPasteCommand.SetWrappedCommand(stdPaste);
			cs.AddCommand(_chainedPasteCommand);

			cpdata.PasteCommandReplaced = true;
			cpdata.Owner = this;
		}

		/// <summary>
		/// Pastes gauges from a previous OnCopy into this control as one transaction and then
		/// selects them. Standard component data on the clipboard takes precedence: the chained
		/// command forwards it, while the plain paste command just returns.
		/// </summary>
		private void OnPaste(object sender, EventArgs e)
		{
			object o = null;
			IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
			if (dataObject != null)
			{
				if (dataObject.GetDataPresent(ComponentsClipboardFormat, false))
				{
					ChainedPasteCommand pc = sender as ChainedPasteCommand;
					if (pc != null)
						pc.GetWrappedCommand().Invoke();
					return;
				}
				else
					o = dataObject.GetData(GaugesClipboardFormat, false);
			}
			PropertyDescriptor gaugeProp = TypeDescriptor.GetProperties(_gauge).Find("Gauges", false);

			// Requires byte data identical to this process's last copy and a Gauges property;
			// otherwise nothing happens.
			if (!(o is byte[]) || gaugeProp == null || !IsOwnCopy((byte[])o))
				return;

			// NOTE: this effectively suspends change events until we commit the pasting transaction.
			// regardless of how many components are pasted/created
			DesignerTransaction t = null;
			try
			{
				// A cancelled checkout ends the paste silently; any other checkout failure is
				// rethrown.
				t = _docPane.GetDesignerHost().CreateTransaction(ControlLocalizer.GetText("Paste Gauge(s)"));
			}
			catch (CheckoutException cex)
			{
				if (cex == CheckoutException.Canceled)
				{
					return;
				}
				throw cex;
			}
			ArrayList newGauges = null; // only set if everything is OK.
			bool opened = false;
			bool updated = false;
			try
			{
				try
				{
					// Decodes in two stages: BinaryFormatter restores the stored object, then the
					// designer serialization service turns it back into component instances.
					MemoryStream ms = new MemoryStream((byte[])o);
					BinaryFormatter formatter = new BinaryFormatter();
					ms.Seek(0, SeekOrigin.Begin);
					object stored = formatter.Deserialize(ms);
					ICollection pastedObjs = _docPane.GetSerializationService().Deserialize(stored);

					int count = 0;
					// Expected layout from ProcSelectedGauges is the count followed by that many
					// gauges. Example: [2, gA, gB] sets count 2 and collects gA and gB. A gauge
					// beyond the count is not added, but its event strings are still cleared.
					if (pastedObjs.Count > 0)
					{
						// ideally, entries will be added here:
						// idx 1 - C1GaugeBase;
						// idx 2 - C1GaugeBase;		The # of extra entries is in the first entry (int)
						foreach (object o2 in pastedObjs)
						{
							if (newGauges == null && o2 is int)
							{
								count = (int)o2;
								newGauges = new ArrayList(count);
							}
							else
							{
								C1GaugeBase g = o2 as C1GaugeBase;
								if (g != null)
								{
									if (newGauges != null && newGauges.Count < count)
									{
										newGauges.Add(g);
									}

									// when serializing C1Gauge, the event handlers are also serialized.
									// if they are strings, the gauge won't deserialize. We can assume that
									// they are single, per-class event handlers, however, and not the multicasted
									// sort, and just remove the values here.

									EventDescriptorCollection events = TypeDescriptor.GetEvents(g);
									PropertyDescriptorCollection eventProps = _docPane.GetEventBindingService().GetEventProperties(events);

									foreach (PropertyDescriptor p in eventProps)
									{
										// Only writable event bindings holding strings are
										// cleared; other values are left alone.
										if (p != null && !p.IsReadOnly && p.GetValue(g) is string)
											p.SetValue(g, null);
									}
								}
							}
						}
					}

					// Pastes only when the full announced count arrived; otherwise nothing is
					// added, yet the transaction is still committed in the finally block.
					if (newGauges != null && count > 0 && newGauges.Count == count)
					{
						// already checked out
						_docPane.GetChangeService().OnComponentChanging(_gauge, gaugeProp);
						opened = true;

						_gauge.BeginUpdate();
						GaugeCollection gauges = _gauge.Gauges;
						for (int i = 0; i < count; i++)
						{
							gauges.Add((C1GaugeBase)newGauges[i]);
						}
					}
				}
				catch (Exception ex)
				{
					// Cancelling here makes t.Canceled true, so the finally block skips both the
					// change notification and the commit.
					t.Cancel();
					DisplayError(ex);
				}
			}
			finally
			{
				// if there's a problem, this may have already been canceled.
				if (!t.Canceled)
				{
					// Runs only when the transaction survived; the changed notification pairs with
					// the changing call above.
					if (opened)
					{
						_docPane.GetChangeService().OnComponentChanged(_gauge, gaugeProp, null, null);
						_gauge.EndUpdate();
						updated = true;
					}
					t.Commit();
				}
			}

			// got here successfully; select new objs
			if (updated)
			{
				// newGauges is non-null here because updated is set only after opened, which
				// required the collected list.
				_docPane.GetSelectionService().SetSelectedComponents(newGauges, SelectionTypes.Replace);
			}
		}

		/// <summary>
		/// Removes and disposes the selected child gauges in one transaction. It first selects the
		/// control itself with the handler suppressed, so _docPane's gauge list still holds the
		/// gauges to delete.
		/// </summary>
		private void OnDelete(object sender, EventArgs e)
		{
			PropertyDescriptor gaugeProp = TypeDescriptor.GetProperties(_gauge).Find("Gauges", false);

			if (!_docPane.IsInRunMode() && _docPane.GetGaugeBases().Count > 0 && gaugeProp != null)
			{
				// With the flag set, ISelectionService_SelectionChanged returns early and neither
				// clears the gauge list nor restores commands mid-delete.
				_suppressSelectionChange = true;
				ISelectionService sel = _docPane.GetSelectionService();
				sel.SetSelectedComponents(new IComponent[] { this._gauge }, SelectionTypes.Replace);
				_suppressSelectionChange = false;

				DesignerTransaction t = null;
				try
				{
					// The transaction description includes the number of gauges, e.g. "Delete 3
					// Gauge(s)" for three selected.
					t = _docPane.GetDesignerHost().CreateTransaction(string.Format(ControlLocalizer.GetText("Delete {0} Gauge(s)"), _docPane.GetGaugeBases().Count));
				}
				catch (CheckoutException cex)
				{
					if (cex == CheckoutException.Canceled)
					{
						return;
					}
					throw cex;
				}
				try
				{
					// A refused change, signalled by InvalidOperationException, cancels the
					// transaction and shows the error without touching the collection.
					_docPane.GetChangeService().OnComponentChanging(_gauge, gaugeProp);
				}
				catch (InvalidOperationException ioex)
				{
					t.Cancel();
					DisplayError((Exception)ioex);
					return;
				}
				try
				{
					_gauge.BeginUpdate();
					GaugeCollection gauges = _gauge.Gauges;

					// Each gauge is removed from the collection before being disposed.
					foreach (C1GaugeBase g in _docPane.GetGaugeBases())
					{
						gauges.Remove(g);
						g.Dispose();
					}

					_gauge.EndUpdate();
					_docPane.GetChangeService().OnComponentChanged(_gauge, gaugeProp, null, null);

					t.Commit();
					// Nulled after commit so that the finally block cancels only when removal or
					// notification threw.
					t = null;
				}
				finally
				{
					if (t != null)
					{
						t.Cancel();
					}
				}
				// Runs the handler by hand now that the suppressed selection is final, restoring
				// the commands for a control-only selection.
				ISelectionService_SelectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Builds the array OnCopy serializes, with the gauge count first and then the gauges.
		/// Example: three gauges give [3, g1, g2, g3], which OnPaste reads back as count 3.
		/// </summary>
		private ICollection ProcSelectedGauges(List<C1GaugeBase> gauges)
		{
			int count = gauges.Count;
			object[] ret = new object[count + 1];
			ret[0] = _docPane.GetGaugeBases().Count;
			for (int i = 0; i < count; i++)
			{
				ret[i + 1] = gauges[i];
			}
			return ret;
		}

		/// <summary>
		/// Serializes the selection with the designer serialization service, then with
		/// BinaryFormatter into memory. The same buffer is stored in _copiedData and put on the
		/// clipboard under the private format, which is what IsOwnCopy later matches.
		/// </summary>
		private void OnCopy(object sender, EventArgs e)
		{
			ICollection gaugeArray = ProcSelectedGauges(_docPane.GetGaugeBases());
			object o = _docPane.GetSerializationService().Serialize(gaugeArray);
			MemoryStream ms = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(ms, o);
			ms.Seek(0, SeekOrigin.Begin);
			byte[] s = ms.GetBuffer();
			_copiedData = s;
			IDataObject od = new System.Windows.Forms.DataObject(GaugesClipboardFormat, s);
			System.Windows.Forms.Clipboard.SetDataObject(od);
		}

		/// <summary>
		/// Cut is a copy followed by a delete, and does neither in run mode.
		/// </summary>
		private void OnCut(object sender, EventArgs e)
		{
			if (!_docPane.IsInRunMode())
			{
				OnCopy(sender, e);
				OnDelete(sender, e);
			}
		}

		/// <summary>
		/// Escape selects the control itself, which through the selection handler restores the
		/// standard commands.
		/// </summary>
		private void OnKeyCancel(object sender, EventArgs e)
		{
			_docPane.GetSelectionService().SetSelectedComponents(new IComponent[] { this._gauge }, SelectionTypes.Replace);
		}

		/// <summary>
		/// Moves the single selected gauge to the last position in Gauges. Example: index 1 of 4
		/// moves to index 3; a gauge already last is left alone.
		/// </summary>
		private void OnBringForward(object sender, EventArgs e)
		{
			if (_docPane.GetGaugeBases().Count == 1)
			{
				GaugeCollection gauges = _gauge.Gauges;
				int idx = gauges.IndexOf(_docPane.GetGaugeBases()[0]);
				PropertyDescriptor prop = TypeDescriptor.GetProperties(_gauge).Find("Gauges", false);
				if (idx >= 0 && idx < gauges.Count - 1 && prop != null && _docPane.TryBeginChange(prop))
				{
					gauges.Move(idx, gauges.Count - 1);
					_docPane.NotifyComponentChanged(prop);
				}
			}
		}

		/// <summary>
		/// Moves the single selected gauge to index 0; a gauge already first is left alone.
		/// </summary>
		private void OnSendBack(object sender, EventArgs e)
		{
			if (_docPane.GetGaugeBases().Count == 1)
			{
				GaugeCollection gauges = _gauge.Gauges;
				int idx = gauges.IndexOf(_docPane.GetGaugeBases()[0]);
				PropertyDescriptor prop = TypeDescriptor.GetProperties(_gauge).Find("Gauges", false);
				if (idx > 0 && prop != null && _docPane.TryBeginChange(prop))
				{
					gauges.Move(idx, 0);
					_docPane.NotifyComponentChanged(prop);
				}
			}
		}

		#endregion

		/// <summary>
		/// Exposes the protected DisplayError to the editor and other classes in this assembly.
		/// </summary>
		internal void ShowError(Exception ex)
		{
			DisplayError(ex);
		}

		#region ITypeDescriptorContext

		object ITypeDescriptorContext.Instance
		{
			get
			{
				// Collection editors see the control itself as the instance being edited.
				return _gauge;
			}
		}

		PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
		{
			get
			{
				return _editedProp;
			}
		}

		/// <summary>
		/// Returns false when there is no _docPane or the change is refused, which tells a
		/// collection editor not to proceed.
		/// </summary>
		bool ITypeDescriptorContext.OnComponentChanging()
		{
			return _docPane != null && _docPane.TryBeginChange(_editedProp);
		}


		void ITypeDescriptorContext.OnComponentChanged()
		{
			if (_docPane != null)
			{
				_docPane.NotifyComponentChanged(_editedProp);
			}
		}

		/// <summary>
		/// Try to get the site of the Gauge object.
		/// </summary>
		IContainer ITypeDescriptorContext.Container
		{
			get
			{
				// Null when the control is unsited.
				ISite site = _gauge.Site;
				return site == null ? null : site.Container;
			}
		}

		#endregion

		#region IWindowsFormsEditorService

		/// <summary>
		/// Display a control (in our case, it can only be a property dialog)
		/// </summary>
		void IWindowsFormsEditorService.DropDownControl(Control control)
		{
		}

		/// <summary>
		/// Close a control (in our case, it can only be a property dialog).
		/// </summary>
		void IWindowsFormsEditorService.CloseDropDown()
		{
		}

		/// <summary>
		/// Display a dialog
		/// </summary>
		DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
		{
			// Shows the editor's dialog modally, with no owner window passed.
			return dialog.ShowDialog();
		}

		#endregion

		#region IServiceProvider

		/// <summary>
		/// Gets the service object of the specified type.
		/// </summary>
		/// <returns>
		/// A service object of type serviceType -or- null if there is no service object of type serviceType.
		/// </returns>
		/// <param name="serviceType"> An object that specifies the type of service object to get.</param>
		object IServiceProvider.GetService(Type serviceType)
		{
			// Hands out itself as the editor service and delegates every other request to the
			// control's site, returning null when the control is unsited.
			if (serviceType == typeof(IWindowsFormsEditorService))
			{
				return this;
			}

			ISite site = _gauge.Site;
			if (site != null)
			{
				return site.GetService(serviceType);
			}
			return null;
		}

		#endregion

		#region inner classes

		/// <summary>
		/// Base for the replacement commands. It gates both Enabled and the OLE status on
		/// IsAvailable so the host greys out the command when it does not apply.
		/// </summary>
		internal abstract class ConditionalMenuCommand : MenuCommand
		{
			/// <summary>
			/// The enabled bit of the OLE command status, which is cleared when the command is
			/// unavailable.
			/// </summary>
			private const int EnabledFlag = 0x02;

			protected abstract bool IsAvailable();

			public ConditionalMenuCommand(EventHandler handler, CommandID id) : base(handler, id) { }

			public override int OleStatus
			{
				get
				{
					int s = base.OleStatus;
					if (!IsAvailable())
						s &= ~EnabledFlag;
					return s;
				}
			}

			public override bool Enabled
			{
				get
				{
					return base.Enabled && IsAvailable();
				}
				// The setter stores the base value, but the getter still ANDs in IsAvailable, so
				// setting true cannot enable an unavailable command.
				set
				{
					base.Enabled = value;
				}
			}
		}

		internal class BringToFrontCommand : ConditionalMenuCommand
		{
			private GaugeDesignContext docPane;

			public BringToFrontCommand(GaugeDesignContext pane, EventHandler handler) : base(handler, StandardCommands.BringToFront)
			{
				docPane = pane;
			}

			/// <summary>
			/// Available outside run mode when exactly one child gauge is selected and it is not
			/// already last, mirroring the checks in OnBringForward.
			/// </summary>
			protected override bool IsAvailable()
			{
				bool ret = false;
				if (!docPane.IsInRunMode() && docPane.GetGaugeBases().Count == 1)
				{
					GaugeCollection gauges = docPane.GetGauge().Gauges;
					int idx = gauges.IndexOf(docPane.GetGaugeBases()[0]);
					ret = idx >= 0 && idx < gauges.Count - 1;
				}
				return ret;
			}
		}

		internal class SendToBackCommand : ConditionalMenuCommand
		{
			private GaugeDesignContext docPane;

			public SendToBackCommand(GaugeDesignContext pane, EventHandler handler) : base(handler, StandardCommands.SendToBack)
			{
				docPane = pane;
			}

			/// <summary>
			/// Available outside run mode when exactly one child gauge is selected and it is not
			/// already first, mirroring OnSendBack.
			/// </summary>
			protected override bool IsAvailable()
			{
				bool ret = false;
				if (!docPane.IsInRunMode() && docPane.GetGaugeBases().Count == 1)
				{
					GaugeCollection gauges = docPane.GetGauge().Gauges;
					int idx = gauges.IndexOf(docPane.GetGaugeBases()[0]);
					ret = idx > 0;
				}
				return ret;
			}
		}

		internal class PasteCommand : ConditionalMenuCommand
		{
			protected GaugeDesignContext DesignSession;

			public PasteCommand(GaugeDesignContext pane, EventHandler handler) : base(handler, StandardCommands.Paste)
			{
				DesignSession = pane;
			}

			protected override bool IsAvailable()
			{
				// Enabled outside run mode only while the clipboard holds gauge data in the
				// private format.
				return !DesignSession.IsInRunMode() && Clipboard.ContainsData(GaugesClipboardFormat);
			}
		}

		internal class ChainedPasteCommand : PasteCommand
		{
			private MenuCommand _inner;

			public ChainedPasteCommand(GaugeDesignContext pane, EventHandler handler) : base(pane, handler) { }

			internal MenuCommand GetWrappedCommand()
			{
				return _inner;
			}

			internal void SetWrappedCommand(MenuCommand command)
			{
				_inner = command;
			}

			protected override bool IsAvailable()
			{
				// Also enabled for standard component data, since OnPaste forwards that to the
				// wrapped command.
				return !DesignSession.IsInRunMode() &&
					(Clipboard.ContainsData(GaugesClipboardFormat) || Clipboard.ContainsData(ComponentsClipboardFormat));
			}
		}

		/// <summary>
		/// Smart-tag panel for the control. Each item names a public method of this class, grouped
		/// by category string.
		/// </summary>
		internal class C1GaugeContainerActionList : DesignerActionList
		{
			private C1GaugeDesigner _designer;

			internal C1GaugeContainerActionList(C1GaugeDesigner designer)
				: base(designer._gauge)
			{
				_designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection actions = new DesignerActionItemCollection();
				// The method-name strings must match the public methods below exactly, since the
				// action items resolve them by name.
				actions.Add(new DesignerActionMethodItem(this, "AddNewGauge", ControlLocalizer.GetText("Add New Gauge"), "AddNew"));
				actions.Add(new DesignerActionMethodItem(this, "EditFaceShapes", ControlLocalizer.GetText("Edit Face Shapes"), "Edit"));
				actions.Add(new DesignerActionMethodItem(this, "EditCoverShapes", ControlLocalizer.GetText("Edit Cover Shapes"), "Edit"));
				actions.Add(new DesignerActionMethodItem(this, "EditGauges", ControlLocalizer.GetText("Edit Gauges"), "Edit"));
				actions.Add(new DesignerActionMethodItem(this, "LoadXml", ControlLocalizer.GetText("Load From Template"), "Xml"));
				actions.Add(new DesignerActionMethodItem(this, "SaveXml", ControlLocalizer.GetText("Save To XML File"), "Xml"));
				actions.Add(new DesignerActionMethodItem(this, "LoadView", ControlLocalizer.GetText("Load Appearance"), "Views"));
				actions.Add(new DesignerActionMethodItem(this, "SaveView", ControlLocalizer.GetText("Save Appearance"), "Views"));
				actions.Add(new DesignerActionMethodItem(this, "ClearAndReset", ControlLocalizer.GetText("Clear && Reset"), "Other"));
				actions.Add(new DesignerActionMethodItem(this, "ShowAboutBox", ControlLocalizer.GetText("About C1Gauge"), "Other"));
				
				return actions;
			}

			#region verbs

			public void AddNewGauge()
			{
				// Each smart-tag method forwards to the matching designer verb with a null sender,
				// so any run-mode check and transaction handling happen there.
				_designer.AddNewGauge2(null, EventArgs.Empty);
			}

			public void EditFaceShapes()
			{
				_designer.EditFaceShapes2(null, EventArgs.Empty);
			}

			public void EditCoverShapes()
			{
				_designer.EditCoverShapes2(null, EventArgs.Empty);
			}

			public void EditGauges()
			{
				_designer.EditGauges2(null, EventArgs.Empty);
			}

			public void LoadView()
			{
				_designer.LoadAppearance(null, EventArgs.Empty);
			}

			public void SaveView()
			{
				_designer.SaveAppearance(null, EventArgs.Empty);
			}

			public void LoadXml()
			{
				_designer.LoadFromTemplate(null, EventArgs.Empty);
			}

			public void SaveXml()
			{
				_designer.SaveToXmlFile(null, EventArgs.Empty);
			}

			public void ClearAndReset()
			{
				_designer.ClearAndReset2(null, EventArgs.Empty);
			}

			public void ShowAboutBox()
			{
				_designer.ShowAboutBox2(null, EventArgs.Empty);
			}

			#endregion
		}
		#endregion
	}
}

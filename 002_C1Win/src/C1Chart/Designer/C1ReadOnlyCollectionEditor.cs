/*
 * A CollectionEditor that blocks adding and removing items and hands the dialog's up, down and
 * cancel buttons to virtual hooks. CreateCollectionForm finds those controls and the property grid
 * by name, hides the add and remove buttons, and wires the click events to DoUp, DoDown and
 * OnCancelButtonClick, which a subclass overrides. Subclasses read the selected item through
 * GetCurrentObject and can use m_savedChart to restore state on cancel.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace C1.Win.C1Chart.Designer
{
	/// <summary>
	/// A collection editor that does not allow adding or removing items
	/// </summary>
	public class C1ReadOnlyCollectionEditor : CollectionEditor
	{
    #region members
    /// <summary>
    /// Stays null until CreateCollectionForm has found the button.
    /// </summary>
    protected internal Control m_upButton = null;
    protected internal Control m_downButton = null;
    protected internal PropertyGrid m_propGrid = null;
    protected internal Form m_form = null;
    /// <summary>
    /// Empty means there is nothing to restore. A subclass fills it before editing and clears it
    /// after use.
    /// </summary>
    protected string m_savedChart = String.Empty;
    #endregion

    #region constructors
    public C1ReadOnlyCollectionEditor(Type type) 
			: base(type)
		{

    }
    #endregion
    #region virtual stuff
    /// <summary>
    /// A virtual function for getting the form's caption
    /// </summary>
    protected virtual string getFormCaption()
    {
      // Returning null keeps the base form's caption.
      return null;
    }

    /// <summary>
    /// a virtual function for executing the up button
    /// </summary>
    protected virtual void DoUp()
    {

    }

    protected virtual void DoDown()
    {

    }
    #endregion
    #region events
    private void OnUpButtonClick(object sender, EventArgs e)
    {
      this.DoUp();
    }

    private void OnDownButtonClick(object sender, EventArgs e)
    {
      this.DoDown();
    }

    /// <summary>
    /// Re-enables the up and down buttons whenever the base form disables them, so every click
    /// reaches DoUp or DoDown, which do their own bounds checks. Setting Enabled to true raises
    /// this handler once more, but the checks then find the buttons enabled and stop.
    /// </summary>
    protected virtual void OnEnabledChanged(object sender, EventArgs e)
    {
      if (!this.m_upButton.Enabled) this.m_upButton.Enabled = true;
      if (!this.m_downButton.Enabled) this.m_downButton.Enabled = true;
    }
    #endregion

    #region members
    /// <summary>
    /// Returns null before the form is created or when nothing is selected.
    /// </summary>
    protected object GetCurrentObject()
    {
      object result = null;
      if (this.m_propGrid != null)
      {
        result = this.m_propGrid.SelectedObject;
      }
      return result;
    }
    #endregion
    #region overrides
    // create the collection form
    protected override CollectionForm CreateCollectionForm()
    {
      // The lookups below search all child controls by name, with searchAllChildren set to true.
      CollectionForm collectionFormInstance = base.CreateCollectionForm();
      string formCaption = this.getFormCaption();
      if (formCaption != null)
      {
        collectionFormInstance.Text = formCaption;
      }
      // hide the add button
      Control[] hiders = collectionFormInstance.Controls.Find("addButton", true);
      if (hiders != null)
      {
        hiders[0].Visible = false;
      }
      // hide the remove button
      hiders = collectionFormInstance.Controls.Find("removeButton", true);
      if (hiders != null)
      {
        hiders[0].Visible = false;
      }
      // get a reference to the up button
      hiders = collectionFormInstance.Controls.Find("upButton", true);
      if (hiders != null)
      {
        this.m_upButton = hiders[0];
        hiders[0].EnabledChanged += new EventHandler(OnEnabledChanged);
        hiders[0].Click += new EventHandler(OnUpButtonClick);
      }
      // get a reference to the down button
      hiders = collectionFormInstance.Controls.Find("downButton", true);
      if (hiders != null)
      {
        this.m_downButton = hiders[0];
        hiders[0].EnabledChanged += new EventHandler(OnEnabledChanged);
        hiders[0].Click += new EventHandler(OnDownButtonClick);
      }
      hiders = collectionFormInstance.Controls.Find("propertyBrowser", true);
      if (hiders != null)
      {
        this.m_propGrid = (PropertyGrid)hiders[0];
        this.m_propGrid.HelpVisible = true;
      }
      hiders = collectionFormInstance.Controls.Find("cancelButton", true);
      if (hiders != null)
      {
        hiders[0].Click += new EventHandler(OnCancelButtonClick);
      }
      return collectionFormInstance;
    }

    protected virtual void OnCancelButtonClick(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Always returning false keeps items from being removed, matching the hidden remove button.
    /// </summary>
    protected override bool CanRemoveInstance(object obj)
    {
      //not supported
      return false;
    }

    /// <summary>
    /// Throwing here blocks any attempt to create a new item.
    /// </summary>
    protected override Object CreateInstance(Type itemType)
    {
      //not supported
      throw new NotSupportedException();
    }
    #endregion
  }
}

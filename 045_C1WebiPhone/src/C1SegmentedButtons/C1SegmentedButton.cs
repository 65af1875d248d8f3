using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone.C1SegmentedButtons
{
	/// <summary>
	/// C1SegmentedButton element.
	/// </summary>
	/// <seealso cref="C1SegmentedButtons"/>
	/// <seealso cref="C1TabBarController.C1TabBarItemBase"/>
	[ToolboxData("<{0}:C1SegmentedButton runat=\"server\"></{0}:C1SegmentedButton>")]
	[ToolboxItem(false)]
	public class C1SegmentedButton : C1TabBarController.C1TabBarItemBase
	{
		/// <summary>
		/// Creates new instance of <see cref="C1SegmentedButton"/>.
		/// </summary>
		public C1SegmentedButton() : base() { }

		/// <summary>
		/// Creates new instance of <see cref="C1SegmentedButton"/> with specified text.
		/// </summary>
		/// <param name="text">The text of SegmentedButton.</param>
		public C1SegmentedButton(string text) : base(text) { }

		/// <summary>
		/// Creates new instance of <see cref="C1SegmentedButton"/> with specified text and image reference.
		/// </summary>
		/// <param name="text">The text of SegmentedButton.</param>
		/// <param name="imageUrl">Address of the image associated with the SegmentedButton.</param>
		public C1SegmentedButton(string text, string imageUrl) : base(text, imageUrl) { }

		/// <summary>
		/// Adds C1SegmentedButton attributes to rendering.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Determines whether this instance is hidden
		/// </summary>
		/// <returns>IsHidden value</returns>
		protected override bool DetermineIsHidden()
		{
		    // At design time a button is always shown, even when DisplayVisible is false, so it
		    // can still be edited.
		    return (!DisplayVisible && !IsDesignMode);
		}

		/// <summary>
		/// Determines CSS class of this element.
		/// </summary>
		/// <returns>Returns tab bar item css class value.</returns>
		protected override string DetermineCssClass()
        {
            // A single button gets both "C1First" and "C1Last", since the two flags are checked
            // independently.
            string value = "C1SegmentedButton";

            if (IsFirst)
            {
                value += " C1First";
            }

            if (IsLast)
            {
                value += " C1Last";
            }

            if (Selected)
			{
				value += " C1Selected";
			}

			return value;
		}

		/// <summary>
		/// Returns the script descriptors to render for this control.
		/// </summary>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();

			// The client type name must match the script type in C1SegmentedButtonsClient.js, or
			// the client object will not be created.
			ScriptControlDescriptor descriptor =
				new ScriptControlDescriptor("C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton", this.ClientID);
			descriptors.Add(descriptor);

			return descriptors;
		}

		/// <summary>
		/// Gets script references.
		/// </summary>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> refs = base.GetScriptReferences();

			// Appended after the base references so the base scripts load first.
			refs.Add(new ScriptReference("C1.Web.iPhone.C1SegmentedButtons.Resources.C1SegmentedButtonsClient.js", "C1.Web.iPhone.3") { NotifyScriptLoaded = true });

			return refs;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using C1.Web.iPhone.C1TabBarController;

namespace C1.Web.iPhone.C1SegmentedButtons
{
    /// <summary>
    /// Defines properties for the <see cref="C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton"/> control.
    /// </summary>
    /// <remarks>
    /// <para>
    /// C1SegmentedButton defines the behavior and styles of a segment of a 
    /// segmented control. The segmented control contains segments and each
    /// segment acts like a button.  The appearance and behavior of 
    /// C1SegmentedButton is very similar to the standard HTML button, except
    /// that when clicked (or tapped) the C1SegmentedButton can remain highlighted
    /// until it is unselected.
    /// </para>
    /// </remarks>
    [ToolboxData("<{0}:C1SegmentedButton runat=\"server\"></{0}:C1SegmentedButton>")]
    [System.ComponentModel.ToolboxItem(false)]
    public class C1SegmentedButton : C1TabBarItemBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton"/> class. 
        /// </summary>
        public C1SegmentedButton()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton"/> class with the given
        /// text to display on the segment. 
        /// </summary>
        /// <param name="text">The text to be displayed on the <see cref="C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton"/> segment.</param>
        public C1SegmentedButton(String text)
            :base(text)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton"/> class using the given
        /// text to display on the segment and the image to display on 
        /// the segment.
        /// </summary>
        /// <param name="text">The text to be displayed on the <see cref="C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton"/>.</param>
        /// <param name="imageUrl">The url to use to resolve the image to display on the <see cref="C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton"/> segment.</param>
        /// <remarks>
        /// <para>
        /// The image url supports relative urls and will resolve them at render time the same as the ImageUrl property.
        /// </para>
        /// </remarks>
        public C1SegmentedButton(String text, String imageUrl)
            :base(text, imageUrl)
        {
        }

        /// <summary>
        /// Adds HTML attributes and styles that need to be rendered to the specified System.Web.UI.HtmlTextWriterTag. 
        /// This method is used primarily by control developers.
        /// </summary>
        /// <param name="writer">An System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // No attributes are added here; the override only defers to the base.
            base.AddAttributesToRender(writer);
        }

        /// <summary>
        /// Determines whether or not the control is hidden on the client
        /// based on the Visible and DisplayVisible property values.
        /// </summary>
        /// <returns>Returns true if the control is hidden.  Returns false otherwise.</returns>
        protected override bool DetermineIsHidden()
        {
            // Design mode always renders the segment, so it stays editable in the designer. Only
            // the DisplayVisible value decides hiding here; Visible is not read.
            return (this.DisplayVisible == false) && (IsDesignMode == false);
        }

        /// <summary>
        /// Determines the css class for the control.
        /// </summary>
        /// <returns>Returns the css class string.</returns>
        protected override string DetermineCssClass()
        {
            // The classes are added in a fixed order: base, position, then selection. A
            // single-segment control gets both position classes, giving "C1SegmentedButton C1First
            // C1Last".
            string strClass = "C1SegmentedButton";
            if (this.IsFirst)
                strClass += " C1First";
            if (this.IsLast)
                strClass += " C1Last";

            // Selection is applied on top of position, so a selected first segment yields
            // "C1SegmentedButton C1First C1Selected".
            if (this.Selected)
                strClass += " C1Selected";
            return strClass;
        }

        /// <summary>
        /// Gets the <see cref="T:System.Web.UI.ScriptDescriptor"/> objects
        /// that describe the client-side component for this control.
        /// </summary>
        /// <returns>The list of script descriptors.</returns>
        protected override List<System.Web.UI.ScriptDescriptor> GetScriptDescriptors()
        {
            // A new list is built here instead of extending the base list, so only this segment's
            // descriptor is sent to the client.
            List<System.Web.UI.ScriptDescriptor> scriptDescriptors = new List<System.Web.UI.ScriptDescriptor>();
            // The client type name must match the type the client script defines, or the component
            // is not created. It is bound to the rendered element through ClientID.
            ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton", this.ClientID);

            scriptDescriptors.Add(descriptor);
            return scriptDescriptors;
        }

        /// <summary>
        /// Gets the <see cref="T:System.Web.UI.ScriptReference"/> objects
        /// for the page so the script file is added
        /// for the specific control.
        /// </summary>
        /// <returns>The list of script references.</returns>
        protected override List<ScriptReference> GetScriptReferences()
        {
            // Starts from the base list so scripts the base registers stay on the page; this
            // segment's script is added after them, so it loads once those are available.
            List<ScriptReference> scriptReferences = base.GetScriptReferences();

            // The first argument names a script resource embedded in the assembly, and the second
            // names the assembly that holds it. Renaming the resource or the assembly stops the
            // script from loading.
            ScriptReference sr = new ScriptReference("C1.Web.iPhone.C1SegmentedButtons.Resources.C1SegmentedButtonsClient.js", "C1.Web.iPhone.4");
            scriptReferences.Add(sr);

            return scriptReferences;
        }
    }
}

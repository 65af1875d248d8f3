/*
 * Edits a RibbonTrackBar's numeric properties and Enabled flag in a design-time floating form.
 * LoadValues copies the track bar into the up-down controls, and the active flag keeps those
 * changes from counting as edits. User edits set the updated flag. Pending edits are committed on
 * Enter, on validation or when the form deactivates, by clamping the range, writing each property
 * through host property descriptors and reloading.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon.Design
{
	internal partial class TrackBarFloatieForm : EditCommand
	{
		/// <summary>
		/// Marks up-down edits not yet written to the track bar.
		/// </summary>
		private bool updated;
		/// <summary>
		/// True only while LoadValues fills the controls.
		/// </summary>
		private bool active;
		private RibbonTrackBar tb;

		public TrackBarFloatieForm()
		{
			InitializeComponent();
			captionLabel.Text = C1.Util.Localization.LocalizedStrings.GetString("Miscellaneous");
		}

		public TrackBarFloatieForm( RibbonTrackBar tb )
			: this()
		{
			this.tb = tb;
		}

		protected override void LoadValues()
		{
			active = true;
			this.minimumUpDown.Value = tb.Minimum;
			this.maximumUpDown.Value = tb.Maximum;
			this.valueUpDown.Value = tb.Value;
			this.stepUpDown.Value = tb.StepFrequency;
			this.tickUpDown.Value = tb.TickFrequency;
			this.widthUpDown.Value = tb.Width;
			this.delayUpDown.Value = tb.ButtonPressDelay;
			this.intervalUpDown.Value = tb.ButtonPressInterval;
			this.chkEnabled.Checked = tb.Enabled;
			active = false;
		}

		private void _upDown_ValueChanged( object sender, EventArgs e )
		{
			if ( active == false )
			{
				this.updated = true;
			}
		}

		private void chkEnabled_CheckedChanged( object sender, EventArgs e )
		{
			if ( active == false )
			{
				// Enabled is written at once, while up-down values wait for a commit.
				PropertyDescriptor pd = host.GetProperty( this.tb, "Enabled" );
				pd.SetValue( this.tb, this.chkEnabled.Checked );
			}
		}

		protected override void OnDeactivate( EventArgs e )
		{
			if ( this.updated )
			{
				_UpdateUpDown();
			}
			base.OnDeactivate( e );
		}

		private void UpDown_KeyPress( object sender, KeyPressEventArgs e )
		{
			if ( this.updated && e.KeyChar == '\r' )
			{
				_UpdateUpDown();
				e.Handled = true;
			}
		}

		private void _upDown_Validated( object sender, EventArgs e )
		{
			if ( this.updated )
			{
				_UpdateUpDown();
			}
		}

		private void _UpdateUpDown()
		{
			// Cleared first so a later Validated or deactivate event does not commit the same
			// edits again.
			this.updated = false;
			int minimum = ( int )this.minimumUpDown.Value;
			int maximum = ( int )this.maximumUpDown.Value;
			int value = ( int )this.valueUpDown.Value;
			// Example: minimum 10, maximum 5, value 20 becomes maximum 10, value 10.
			if ( maximum < minimum )
				maximum = minimum;

			if ( value < minimum )
				value = minimum;

			if ( value > maximum )
				value = maximum;

			try
			{
				// If a setter throws, the error goes to the design host and the setters after it
				// are skipped.
				PropertyDescriptor pd = host.GetProperty( this.tb, "Minimum" );
				pd.SetValue( this.tb, minimum );
				pd = host.GetProperty( this.tb, "Maximum" );
				pd.SetValue( this.tb, maximum );
				pd = host.GetProperty( this.tb, "Value" );
				pd.SetValue( this.tb, value );
				pd = host.GetProperty( this.tb, "StepFrequency" );
				pd.SetValue( this.tb, ( int )this.stepUpDown.Value );
				pd = host.GetProperty( this.tb, "TickFrequency" );
				pd.SetValue( this.tb, ( int )this.tickUpDown.Value );
				pd = host.GetProperty( this.tb, "Width" );
				pd.SetValue( this.tb, ( int )this.widthUpDown.Value );
				pd = host.GetProperty( this.tb, "ButtonPressDelay" );
				pd.SetValue( this.tb, ( int )this.delayUpDown.Value );
				pd = host.GetProperty( this.tb, "ButtonPressInterval" );
				pd.SetValue( this.tb, ( int )this.intervalUpDown.Value );
			}
			catch ( Exception ex )
			{
				host.GetDesignHost().ReportError( ex );
			}
			// Reloads the controls to show the values the track bar holds after the writes.
			LoadValues();
		}
	}
}

using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using C1.Util.Design.Floaties;
using C1.Win.C1Ribbon;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Contract between the ribbon designer's tool windows and their host. Members marked
	/// SpecialName are emitted as accessor-style methods.
	/// </summary>
	internal interface IRibbonDesignHost
	{
		[SpecialName]
		bool IsActive();

		[SpecialName]
		void AllowResize(bool value);

		/// <summary>
		/// Unlike IFloatieHost.HostForm, this one returns a bool and not a Form.
		/// </summary>
		[SpecialName]
		bool HostForm();

		[SpecialName]
		void AllowMove(bool value);

		/// <summary>
		/// Pairs with the setter below, which takes a bool argument.
		/// </summary>
		[SpecialName]
		bool ShowGuides();

		[SpecialName]
		void ShowGuides(bool value);

		/// <summary>
		/// Returns the in-place edit form, despite the name.
		/// </summary>
		[SpecialName]
		InplaceTextForm IsVisible();

		void Location();

		void Opacity();

		void ReportError(Exception exception);

		/// <summary>
		/// Binds a floating window to a toolstrip item and the edit command that item runs.
		/// </summary>
		void AttachFloatie(FloatieBase floatie, ToolStripItem item, EditCommand command);

		void Show();

		void Hide();

		void RestoreState();
	}
}

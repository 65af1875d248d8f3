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
		bool IsFloatieFormShown();

		[SpecialName]
		void SetFloatieFormShown(bool value);

		/// <summary>
		/// Whether a drop-down of the designer is open.
		/// </summary>
		[SpecialName]
		bool IsDropDownVisible();

		[SpecialName]
		void SetDropDownVisible(bool value);

		/// <summary>
		/// Pairs with the setter below.
		/// </summary>
		[SpecialName]
		bool IsInplaceFormVisible();

		[SpecialName]
		void SetInplaceFormVisible(bool value);

		/// <summary>
		/// Returns the in-place edit form.
		/// </summary>
		[SpecialName]
		InplaceTextForm GetInplaceForm();

		void SetFloatieDeactivated();

		void CloseMainFloatie();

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

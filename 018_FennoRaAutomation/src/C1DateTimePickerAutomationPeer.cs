using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;


namespace FennoRa.Automation
{
	public class C1DateTimePickerAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
	{
		/// <summary>
		/// Held as dynamic so members such as EditMode and IsReadOnly are resolved at run time; a
		/// missing member throws only when used.
		/// </summary>
		dynamic _owner;

		public C1DateTimePickerAutomationPeer(FrameworkElement owner)
			: base(owner)
		{
			_owner = owner;
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Custom;
		}

		/// <summary>
		/// Gets the class name of the element that is associated with this UIElementAutomationPeer
		/// </summary>
		protected override string GetClassNameCore()
		{
			return _owner.GetType().Name;
		}

		/// <summary>
		/// Gets the control supplied pattern  
		/// </summary>
		/// <param name="patternInterface">PatternInterface type</param>
		/// <returns></returns>
		public override object GetPattern(PatternInterface patternInterface)
		{
			if (patternInterface == PatternInterface.Value)
			{
				// The peer itself implements IValueProvider, so it answers the Value pattern.
				return this;
			}

			return base.GetPattern(patternInterface);
		}

		/// <summary>
		/// Gets textual description of the type of the control.
		/// </summary>
		/// <returns></returns>
		protected override string GetLocalizedControlTypeCore()
		{
			return "date time picker";
		}

		/// <summary>
		/// Gets the name of the control
		/// </summary>
		protected override string GetNameCore()
		{
			string name = base.GetNameCore();

			if (string.IsNullOrEmpty(name))
			{
				AutomationPeer labelPeer = this.GetLabeledByCore();
				if (labelPeer != null)
					name = labelPeer.GetName();

				if (string.IsNullOrEmpty(name))
				{
					// Falls back to the picker's own text, so the name matches Value when there is
					// neither an explicit name nor a label.
					name = DateTimePicker.ToString();
				}
			}

			return name;

		}

		/// <summary>
		/// Gets the control state
		/// </summary>
		protected override string GetItemStatusCore()
		{
			return DateTimePicker.EditMode.ToString();
		}

		protected dynamic DateTimePicker
		{
			get
			{
				return _owner;
			}
		}


		protected virtual bool IsReadOnly
		{
			get
			{
				return DateTimePicker.IsReadOnly;
			}
		}

		bool IValueProvider.IsReadOnly
		{
			get { return this.IsReadOnly; }
		}

		public void SetValue(string value)
		{
			// This first call's result is discarded; the loop below calls GetChildren again.
			this.GetChildren();

			foreach (AutomationPeer peer in this.GetChildren())
			{
				// Only the first child whose class name is exactly "C1DatePicker" receives the
				// value; if no child matches, the call does nothing and raises no error.
				if (peer.GetClassName() == "C1DatePicker")
				{
					((IValueProvider)peer).SetValue(value);
					break;
				}
			}
		}

		public string Value
		{
			get
			{
				return DateTimePicker.ToString();
			}
		}

	}
}

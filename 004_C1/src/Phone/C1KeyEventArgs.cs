using System.Windows.Input;
using System.Windows;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	internal class C1KeyEventArgs
	{
		bool _handled;

		public C1KeyEventArgs()
		{
		}

		public C1KeyEventArgs(KeyEventArgs e)
		{
			Key = e.Key;
			PlatformKeyCode = PlatformIndependent.C1GetPlatformKeyCode(e);
			Handled = e.Handled;
			Args = e;
		}

		public KeyEventArgs Args { get; set; }
		public Key Key { get; set; }
		public int PlatformKeyCode { get; set; }

		/// <summary>
		/// Setting this also marks the wrapped platform args, so the original event sees the
		/// change.
		/// </summary>
		public bool Handled
		{
			get
			{
				return _handled;
			}
			set
			{
				_handled = value;
				if (Args != null)
				{
					Args.Handled = value;
				}
			}
		}
	}
}

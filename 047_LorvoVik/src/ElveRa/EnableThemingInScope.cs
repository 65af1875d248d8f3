/*
 * Activates a themes manifest for the current thread while a scope object lives, so windows
 * created meanwhile use visual styles.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Draws the windows created inside its scope with the system's visual styles, by activating
	/// the framework's themes manifest for the thread until disposed. Activation contexts are a
	/// Windows feature; elsewhere the scope changes nothing.
	/// </summary>
	public class EnableThemingInScope : IDisposable
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct ACTCTX
		{
			public int cbSize;
			public uint dwFlags;
			public string lpSource;
			public ushort wProcessorArchitecture;
			public ushort wLangId;
			public string lpAssemblyDirectory;
			public string lpResourceName;
			public string lpApplicationName;
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr CreateActCtx(ref ACTCTX actctx);

		[DllImport("kernel32.dll")]
		private static extern bool ActivateActCtx(IntPtr hActCtx, out IntPtr lpCookie);

		[DllImport("kernel32.dll")]
		private static extern bool DeactivateActCtx(uint dwFlags, IntPtr lpCookie);

		private const uint ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID = 0x004;
		private static readonly IntPtr InvalidHandle = new IntPtr(-1);
		/// <summary>
		/// The context is created once and shared by all scopes; while it is still InvalidHandle,
		/// because creation was never tried or failed, each new scope tries again.
		/// </summary>
		private static IntPtr s_context = InvalidHandle;
		private IntPtr _cookie;
		private bool _active;

		public EnableThemingInScope(bool enable)
		{
			if (enable && Environment.OSVersion.Platform == PlatformID.Win32NT && OSFeature.Feature.IsPresent(OSFeature.Themes))
			{
				if (s_context == InvalidHandle)
				{
					// The manifest is looked for in the folder of the runtime's core library.
					string dir = Path.GetDirectoryName(typeof(object).Assembly.Location);
					ACTCTX context = new ACTCTX();
					context.cbSize = Marshal.SizeOf(typeof(ACTCTX));
					context.lpSource = Path.Combine(dir, "XPThemes.manifest");
					context.lpAssemblyDirectory = dir;
					context.dwFlags = ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID;
					s_context = CreateActCtx(ref context);
				}
				if (s_context != InvalidHandle)
					_active = ActivateActCtx(s_context, out _cookie);
			}
		}

		public void Dispose()
		{
			if (_active)
			{
				DeactivateActCtx(0, _cookie);
				_active = false;
			}
		}
	}
}

/*
 * Writes diagnostic lines through the Output event, or into an in-memory buffer when UseBuffer is
 * set. Each line can carry the time, the calling method padded to a column, and the current
 * indentation. The methods marked Conditional("TRACE") are dropped from calling code compiled
 * without that symbol. IsEnabledFor checks a type against an XML settings resource read once from
 * the running XAML application. The file also holds small helpers: a shared empty array, an
 * exception builder, member-access wrapping and a debugger view for sequences.
 */
using System;
using System.Collections;
using SmartAssembly.Attributes;
using System.Diagnostics;
using System.Windows;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Reflection;

namespace C1.LiveLinq
{
	[DoNotObfuscateType]
	static class Trace
	{
		private const int methodNameLength = 70;

		private static TextWriter _bufferWriter;
		private static StringBuilder _buffer;

		private const int IndentSize = 4;

		private static int _indent;

		/// <summary>
		/// Walks the stack upward and returns the first frame outside Trace, outside the assemblies
		/// of Byte and StringBuilder, and not named DynamicCall. It returns null when no frames or
		/// no such frame exist.
		/// </summary>
		private static MethodBase FindCallingMethod()
		{
			var stackTrace = new StackTrace();
			var frames = stackTrace.GetFrames();

			if (frames == null)
				return null;

			foreach (var frame in frames)
			{
				var method = frame.GetMethod();
				if (method.DeclaringType.Name != "Trace" &&
					method.DeclaringType.Assembly != typeof(Byte).Assembly &&
					method.DeclaringType.Assembly != typeof(StringBuilder).Assembly &&
					method.Name != "DynamicCall")
					return method;
			}

			return null;
		}

		[Conditional("TRACE")]
		public static void WriteLine(string message, TraceMessageParameters parameters)
		{
			// A line is built as an optional time and tab, then the caller padded to 70
			// characters, then the indentation, then the message.
			var sb = new StringBuilder(message.Length + 30);

			if ((parameters & TraceMessageParameters.ShowTime) == TraceMessageParameters.ShowTime)
				sb.Append(DateTime.Now.ToLongTimeString()).Append('\t');

			if ((parameters & TraceMessageParameters.Default) == TraceMessageParameters.Default)
			{
				// ReSharper disable once InconsistentNaming
				var prevLength = sb.Length;
				var method = FindCallingMethod();
				sb.Append(method.DeclaringType.Name).Append('.').Append(method.Name);
				// ReSharper disable once InconsistentNaming
				var methodNameLength = sb.Length - prevLength;
				// Example: "Pool.Get" is 8 characters, so 62 spaces are appended to reach the
				// 70-character column.
				if (methodNameLength < Trace.methodNameLength)
					sb.Append(' ', Trace.methodNameLength - methodNameLength);
			}

			AppendIndent(sb, Indent);

			var indentationLength = sb.Length;

			var index = 0;
			int newIndex;
			// Splits the message at each Environment.NewLine, so every following line starts on a
			// new line with padding from AppendIndent, given indentationLength as the count.
			while ((newIndex = message.IndexOf(Environment.NewLine, index)) != -1)
			{
				sb.Append(message, index, newIndex - index);
				sb.AppendLine();
				AppendIndent(sb, indentationLength);

				index = newIndex + Environment.NewLine.Length;
			}

			sb.Append(message, index, message.Length - index);

			WriteToOutput(sb.ToString());
		}

		private static void AppendIndent(StringBuilder msg, int indent)
		{
			msg.Append(' ', indent * IndentSize);
		}

		private static void WriteToOutputOmittingBuffering(string msg)
		{
			Output(msg + Environment.NewLine);
		}

		private static void WriteToOutput(string msg)
		{
			if (!UseBuffer)
			{
				WriteToOutputOmittingBuffering(msg);
				return;
			}

			// The buffer and its writer are created on the first buffered line, and each message
			// is written to it as one line.
			if (_bufferWriter == null)
			{
				_buffer = new StringBuilder();
				_bufferWriter = new StringWriter(_buffer);
			}
			_bufferWriter.WriteLine(msg);
		}


		public static bool UseBuffer { get; set; }

		/// <summary>
		/// Sends the whole buffer as one Output message and leaves it in place. ClearBuffer is what
		/// empties it.
		/// </summary>
		[DoNotObfuscate]
		public static void FlushBuffer()
		{
			if (_buffer != null)
				WriteToOutputOmittingBuffering(_buffer.ToString());
		}

		public static void ClearBuffer()
		{
			if (_buffer != null)
				_buffer.Remove(0, _buffer.Length);
		}

		public static void CopyBufferTo(TextWriter destination)
		{
			if (_buffer != null)
				destination.Write(_buffer.ToString());
		}

		public static string BufferAsString()
		{
			return _buffer == null ? String.Empty : _buffer.ToString();
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, string message)
		{
			if (condition)
				WriteLine(message);
		}

		[Conditional("TRACE")]
		public static void WriteLineIf(bool condition, string format, params object[] args)
		{
			if (condition)
				WriteLine(format.InvariantFormat(args));
		}

		[Conditional("TRACE")]
		public static void WriteLine(string format, params object[] args)
		{
			WriteLine(format.InvariantFormat(args));
		}

		[Conditional("TRACE")]
		public static void WriteLine(string message)
		{
			WriteLine(message, TraceMessageParameters.Default);
		}

		[Conditional("TRACE")]
		public static void WriteLine(object obj, TraceMessageParameters parameters)
		{
			WriteLine(Convert.ToString(obj), parameters);
		}

		[Conditional("TRACE")]
		public static void WriteAllIf(bool condition, string header, IEnumerable items)
		{
			if (condition)
				WriteAll(header, items);
		}

		[Conditional("TRACE")]
		public static void WriteAll(string header, IEnumerable items)
		{
			WriteAll(header, items, TraceMessageParameters.Default);
		}

		[Conditional("TRACE")]
		public static void WriteAll(string header, IEnumerable items, TraceMessageParameters parameters)
		{
			if (!string.IsNullOrEmpty(header))
			{
				WriteLine(header, parameters);
				IncrementIndent();
			}

			// Items are numbered from zero and printed as "0. value: TypeName", or "0. null". The
			// enumerator is disposed in finally even if printing throws.
			var enumerator = items.GetEnumerator();
			try
			{
				var count = 0;
				while (enumerator.MoveNext())
				{
					var message = enumerator.Current == null
						? count + ". null"
						: count + ". " + enumerator.Current + ": " + enumerator.Current.GetType().Name;
					WriteLine(message, TraceMessageParameters.None);
					count++;
				}
			}
			finally
			{
				var disposable = enumerator as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			// A separator ends the listing, and the indent added for the header is removed after
			// it.
			WriteLine("---------");

			if (!string.IsNullOrEmpty(header))
				DecrementIndent();
		}

		// ReSharper disable once InconsistentNaming
		private static int Indent
		{
			get { return _indent; }
			set
			{
				// ReSharper disable once UnusedVariable
				var prev = _indent;
				_indent = value;
			}
		}

		[Conditional("TRACE")]
		public static void IncrementIndent()
		{
			Indent++;
		}

		[Conditional("TRACE")]
		public static void DecrementIndent()
		{
			Indent--;
		}

		public static void WriteCallStack()
		{
			WriteLine(ReflectionExtensions.GetCallStack().
			ConcatString(m => m.DeclaringType.Name + "." + m.Name, " <-- "));
		}

		/// <summary>
		/// Starts with an empty handler, so raising Output never meets a null delegate even with no
		/// subscriber.
		/// </summary>
		public static event Action<string> Output = msg => { };

		/// <summary>
		/// Matches by simple name with the generic arity removed, so List`1 is looked up as "List".
		/// If nothing matches, the search recurses into the base type and then the declaring type.
		/// </summary>
		public static bool IsEnabledFor(Type type)
		{
			if (type.IsGenericType)
				type = type.GetGenericTypeDefinition();

			string typeName = type.Name;
			if (type.IsGenericTypeDefinition)
			{
				// strip `1
				int index = typeName.LastIndexOf('`');
				if (index != -1)
					typeName = typeName.Substring(0, index);
			}

			if (_tracingSettings != null && _tracingSettings.Root.Elements("enabledFor").Elements("type").
				Any(xType => (string)xType.Attribute("name") == typeName))
				return true;

			return type.BaseType != null && IsEnabledFor(type.BaseType) ||
				type.DeclaringType != null && IsEnabledFor(type.DeclaringType);
		}

		/// <summary>
		/// Read once when the class is initialized. A null value means IsEnabledFor can succeed for
		/// no type.
		/// </summary>
		static readonly XDocument _tracingSettings = ReadTracingSettings();

		/// <summary>
		/// The settings come from the resources of the running XAML application. Without one, or
		/// where the XAML framework is not installed (Mono), there are none and nothing is traced.
		/// </summary>
		private static XDocument ReadTracingSettings()
		{
			try
			{
				return ApplicationTracingSettings();
			}
			catch (IOException)
			{
				return null;
			}
			catch (TypeLoadException)
			{
				return null;
			}
		}

		/// <summary>
		/// Kept out of line so that a failure to load the Application type is raised inside
		/// ReadTracingSettings' try block, where it is caught.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static XDocument ApplicationTracingSettings()
		{
			return Application.Current == null ? null : (XDocument)Application.Current.Resources["TracingSettings"];
		}
	}

	/// <summary>
	/// One shared zero-length array per element type.
	/// </summary>
	[DoNotObfuscateType]
	static class EmptyArray<T>
	{
		public static readonly T[] Instance = new T[0];
	}

	internal static class ExceptionBuilder
	{
		internal static Exception ItemIsNotAdded(object item)
		{
			// Puts the item into the resource message with invariant formatting.
			return new InvalidOperationException(EMCommon.ObservableSource_ItemWasNotAdded.InvariantFormat(item));
		}
	}

	internal static class SecurityExtensions
	{
		public static readonly bool LiveLinqHasNonPublicMembersAccess;

		/// <summary>
		/// Rethrows a MemberAccessException from the action as a SecurityException, keeping the
		/// original as inner exception.
		/// </summary>
		internal static void WithMemberAccessCheck(Action action)
		{
			try
			{
				action();
			}
			catch (MemberAccessException ex)
			{
				throw new System.Security.SecurityException(EMCommon.Security_MemberIsNotAccessible, ex);
			}
		}
	}

	/// <summary>
	/// Copies a sequence into an array for the debugger. RootHidden shows its elements directly,
	/// without the Items level.
	/// </summary>
	class SequenceDebugView
	{
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public object[] Items;

		public SequenceDebugView(IEnumerable source)
		{
			Items = source.Cast<object>().ToArray();
		}
	}
}

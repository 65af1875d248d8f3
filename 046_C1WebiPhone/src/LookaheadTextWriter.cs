/*
 * Wraps another TextWriter and adds deferred indentation: WriteLine sets a pending-line flag, and
 * the next write of any kind first emits Indent copies of a four-space tab string and clears the
 * flag. Indentation thus follows the Indent value current at the first write of a line, not at the
 * line break. When stripIndent is true no indentation is ever emitted and the wrapped writer's
 * NewLine is set to a carriage return. Close, Flush, Encoding and NewLine all act on the wrapped
 * writer.
 */
namespace C1.Web.iPhone {
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text;

	internal sealed class LookaheadTextWriter : TextWriter {
		/// <summary>
		/// Number of tab strings written before a line's first output; the Indent setter keeps it
		/// non-negative.
		/// </summary>
		private int _indent;
		private bool _stripIndent;
		/// <summary>
		/// True after a WriteLine until the next write emits, or in strip mode skips, the
		/// indentation.
		/// </summary>
		private bool _newLine;
		private string _tabString;
		private TextWriter _writer;

		// constructor

		public LookaheadTextWriter(TextWriter writer, bool stripIndent)
			: base(CultureInfo.InvariantCulture) {
			this._writer = writer;
			this._stripIndent = stripIndent;
			// The NewLine setter forwards to the wrapped writer, so the caller's writer itself
			// keeps the carriage return line terminator.
			if (this._stripIndent) {
				// easier than by-passing the default intendation behavior
				this.NewLine = "\r";
			}
			this._tabString = "    ";
			this._indent = 0;
			this._newLine = false;
		}

		// methods

		public override void Close() {
			// Closing this wrapper closes the wrapped writer too.
			this._writer.Close();
		}

		public override void Flush() {
			this._writer.Flush();
		}

#region private methods

		private void WriteIndent() {
			// Runs once per line: clearing the flag keeps later writes on the same line from
			// indenting again, and in strip mode the flag is cleared without writing anything.
			if (this._newLine) {
				if (!this._stripIndent) {
					for (int i = 0; i < this._indent; i++) {
						this._writer.Write(this._tabString);
					}
				}
				this._newLine = false;
			}
		}

#endregion

		// Write/WriteLine overrides

		public override void Write(bool value) {
			WriteIndent();
			this._writer.Write(value);
		}

		public override void Write(char value) {
			WriteIndent();
			this._writer.Write(value);
		}

		public override void Write(string s) {
			WriteIndent();
			this._writer.Write(s);
		}

		public override void Write(char[] buffer) {
			WriteIndent();
			this._writer.Write(buffer);
		}

		/// <summary>
		/// Number formatting is left to the wrapped writer, so its format provider applies rather
		/// than the invariant culture given to the base constructor.
		/// </summary>
		public override void Write(double value) {
			WriteIndent();
			this._writer.Write(value);
		}

		public override void Write(int value) {
			WriteIndent();
			this._writer.Write(value);
		}

		public override void Write(long value) {
			WriteIndent();
			this._writer.Write(value);
		}

		public override void Write(object value) {
			WriteIndent();
			this._writer.Write(value);
		}

		public override void Write(float value) {
			WriteIndent();
			this._writer.Write(value);
		}

		public override void Write(string format, params object[] arg) {
			WriteIndent();
			this._writer.Write(format, arg);
		}

		public override void Write(string format, object arg0) {
			WriteIndent();
			this._writer.Write(format, arg0);
		}

		public override void Write(char[] buffer, int index, int count) {
			WriteIndent();
			this._writer.Write(buffer, index, count);
		}

		public override void Write(string format, object arg0, object arg1) {
			WriteIndent();
			this._writer.Write(format, arg0, arg1);
		}

		public override void WriteLine() {
			// Indentation is emitted before the terminator, so a blank line written while a break
			// is pending gets indent spaces in non-strip mode.
			WriteIndent();
			this._writer.WriteLine();
			this._newLine = true;
		}

		public override void WriteLine(bool value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(char value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(double value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(int value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(char[] buffer) {
			WriteIndent();
			this._writer.WriteLine(buffer);
			this._newLine = true;
		}

		public override void WriteLine(long value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(object value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(float value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(string s) {
			WriteIndent();
			this._writer.WriteLine(s);
			this._newLine = true;
		}

		public override void WriteLine(uint value) {
			WriteIndent();
			this._writer.WriteLine(value);
			this._newLine = true;
		}

		public override void WriteLine(string format, params object[] arg) {
			WriteIndent();
			this._writer.WriteLine(format, arg);
			this._newLine = true;
		}

		public override void WriteLine(string format, object arg0) {
			WriteIndent();
			this._writer.WriteLine(format, arg0);
			this._newLine = true;
		}

		public override void WriteLine(string format, object arg0, object arg1) {
			WriteIndent();
			this._writer.WriteLine(format, arg0, arg1);
			this._newLine = true;
		}

		public override void WriteLine(char[] buffer, int index, int count) {
			WriteIndent();
			this._writer.WriteLine(buffer, index, count);
			this._newLine = true;
		}

		// helper methods

		// writes a line without indentation
		public void WriteLineNoTabs(string s) {
			// Bypasses WriteIndent and never touches the pending flag: an indent already pending
			// stays pending, and none is set after this line's terminator.
			this._writer.WriteLine(s);
		}

		// appends or omits newline
		public void NewLineOrNull() {
			// In strip mode no line break is written at all.
			if (!this._stripIndent) {
				this.WriteLine();
			}
		}

		// advances lines
		public void WriteBlankLine() {
			this.WriteLine();
		}

		// trims when indentation is stripped
		public void WriteLineForced(string value) {
			// Calls Write, so no terminator is appended; in strip mode surrounding whitespace is
			// trimmed first.
			if (this._stripIndent) {
				this.Write(value.Trim());
			}
			else {
				this.Write(value);
			}
		}

		// properties

		public override Encoding Encoding {
			get {
				return this._writer.Encoding;
			}
		}

		public int Indent {
			get {
				return this._indent;
			}
			set {
				// Negative values clamp to 0, so decrementing at zero leaves the level at zero.
				if (value < 0) {
					value = 0;
				}
				this._indent = value;
			}
		}

		public override string NewLine {
			get {
				// Reads and writes the wrapped writer's NewLine, not a value held by this
				// instance.
				return this._writer.NewLine;
			}
			set {
				this._writer.NewLine = value;
			}
		}
	}
}

/*
 * Carries a parse error's message together with the public ID, system ID, line and column where it
 * occurred. Each constructor takes these values from a Locator or as explicit arguments,
 * optionally wraps a cause, and stores them through init. The getters then return the stored
 * values unchanged.
 */
using System;

namespace nu.validator.htmlparser.impl
{
	class ParseException : Exception
	{
		private string publicId;
		private string systemId;
		private int lineNumber;
		private int columnNumber;

		public ParseException(string message, Locator locator) : base(message)
		{
			if (locator != null)
			{
				init(locator.getPublicId(), locator.getSystemId(), locator.getLineNumber(), locator.getColumnNumber());
			}
			else
			{
				// With no locator, the IDs become null and line and column become -1, meaning the
				// position is unknown.
				init(null, null, -1, -1);
			}
		}

		/// <summary>
		/// The base constructor keeps e as InnerException, so the original failure stays reachable.
		/// </summary>
		public ParseException(string message, Locator locator, Exception e) : base(message, e)
		{
			if (locator != null)
			{
				init(locator.getPublicId(), locator.getSystemId(), locator.getLineNumber(), locator.getColumnNumber());
			}
			else
			{
				init(null, null, -1, -1);
			}
		}

		public ParseException(string message, string publicId, string systemId, int lineNumber, int columnNumber)
			: base(message)
		{
			init(publicId, systemId, lineNumber, columnNumber);
		}

		public ParseException(string message, string publicId, string systemId, int lineNumber, int columnNumber, Exception e)
			: base(message, e)
		{
			init(publicId, systemId, lineNumber, columnNumber);
		}

		private void init(string publicId, string systemId, int lineNumber, int columnNumber)
		{
			this.publicId = publicId;
			this.systemId = systemId;
			this.lineNumber = lineNumber;
			this.columnNumber = columnNumber;
		}

		public string getPublicId()
		{
			return publicId;
		}

		public string getSystemId()
		{
			return systemId;
		}

		public int getLineNumber()
		{
			return lineNumber;
		}

		public int getColumnNumber()
		{
			return columnNumber;
		}
	}
}

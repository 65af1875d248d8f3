/*
 * Exception holding a value and a position; the constructor copies the message into Token, which
 * the Message override returns.
 */
namespace C1.Web.iPhone {
	using System;

	internal class JsonParsingException : Exception {
		public string Value;
		public string Token;
		public int Position;

		public JsonParsingException(string msg, string value, int position)
			: base(msg) {
			this.Value = value;
			this.Token = msg;
			this.Position = position;
		}

		public override string Message {
			get {
				return Token;
			}
		}
	}
}

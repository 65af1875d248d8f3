using System;
using System.Web.UI;
using System.Text;
using C1.Web.iPhone;
using System.Web;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone
{
	/// <summary>
	/// C1AjaxHelper is a class that helps in a processing client callbacks on server.
	/// If the control is performing a client calback, the only server notification that will be 
	/// raised by ASP.NET is RaisePostBackDataChanged event, so if the control needed to perform an
	/// action like builing new child controls or performinf actions at PreRender phase, it was 
	/// necessary to manually call control's methods.
	/// C1AjaxHelper helps to eliminate the explicit call to those control's methods.
	/// </summary>
	public class C1AjaxHelper
	{
		private Control _control;
		private int _requestId;

		/// <summary>
		/// Initializes a new instance of C1AjaxHelper class
		/// </summary>
		/// <param name="control">A C1 control that uses this instance of C1AjaxHelper</param>
		public C1AjaxHelper(Control control)
		{
			_control = control;
		}

		/// <summary>
		/// Registers all the script necessary 
		/// </summary>
		public void RegisterToCallbacks()
		{
			string ccid = _control.ClientID;
			string callbackFunction = ccid +"DoAjaxRequest";
			string onAjaxRequestComplete = ccid + "OnCallbackComplete";
			string onAjaxRequestError = ccid + "OnCallbackError";

			// The last argument true makes the callback asynchronous. Whatever the client object's
			// getCallbackValueForServer() returns is sent to the server.
			string callbackReference = this._control.Page.ClientScript.GetCallbackEventReference(_control, FindScriptObject+".getCallbackValueForServer()", onAjaxRequestComplete, null, onAjaxRequestError, true);
			this.Page.ClientScript.RegisterClientScriptBlock(Common.GetC1WebiPhoneControlType(_control), ccid+"CallBack", "function "+callbackFunction+"() {"+callbackReference+"}", true);

			StringBuilder onAjaxRequestCompleteFunctionBuilder = new System.Text.StringBuilder();
			
			// The reply is one marker character, then the request id, a '|' and the payload. For
			// "k12|abc" the result is rCode 'k', requestId 12 and valueFromServer "abc".
			onAjaxRequestCompleteFunctionBuilder.Append("function "+onAjaxRequestComplete+"(rvalue, context) {");
			
			onAjaxRequestCompleteFunctionBuilder.Append("var rCode = rvalue.charAt(0);");
			onAjaxRequestCompleteFunctionBuilder.Append("rvalue = rvalue.substr(1);");

			onAjaxRequestCompleteFunctionBuilder.Append("var ind1 = rvalue.indexOf('|');");
			// Multiplying by 1 turns the id text into a number before it is passed to the client
			// object.
			onAjaxRequestCompleteFunctionBuilder.Append("var requestId = rvalue.substring(0, ind1)*1;");
			onAjaxRequestCompleteFunctionBuilder.Append("var valueFromServer = rvalue.substr(ind1+1);");
			// Only 'e' is treated as an error. Any other marker, including 'k', counts as success.
			onAjaxRequestCompleteFunctionBuilder.Append("  if(rCode=='e') {");
			onAjaxRequestCompleteFunctionBuilder.Append(FindScriptObject+".onAjaxRequestError(requestId, valueFromServer);");
			onAjaxRequestCompleteFunctionBuilder.Append("  } else {");
			onAjaxRequestCompleteFunctionBuilder.Append(FindScriptObject+".onAjaxRequestComplete(valueFromServer, requestId);");
			onAjaxRequestCompleteFunctionBuilder.Append("  }");
			onAjaxRequestCompleteFunctionBuilder.Append("}");

			StringBuilder onAjaxRequestErrorFunctionBuilder = new StringBuilder();
			onAjaxRequestErrorFunctionBuilder.Append("function "+onAjaxRequestError+"(rvalue, context) {");
			// Errors raised by the callback machinery itself carry no request id, so -1 is passed
			// in its place.
			onAjaxRequestErrorFunctionBuilder.Append(FindScriptObject+".onAjaxRequestError(-1, rvalue);");
			onAjaxRequestErrorFunctionBuilder.Append("}");

			// The keys are built from the ClientID, so each control instance registers its own
			// functions only once per page.
			this.Page.ClientScript.RegisterClientScriptBlock(Common.GetC1WebiPhoneControlType(_control), ccid+"CallbackComplete", onAjaxRequestCompleteFunctionBuilder.ToString(), true);
			this.Page.ClientScript.RegisterClientScriptBlock(Common.GetC1WebiPhoneControlType(_control), ccid+"CallbackError", onAjaxRequestErrorFunctionBuilder.ToString(), true);
		
		}

		/// <summary>
		/// Gets a $find(clientId) string
		/// </summary>
		protected string FindScriptObject
		{
			get
			{
				// The cast assumes the control is a WebControl, so any other Control type throws
				// InvalidCastException here.
				return "$find('" + ((WebControl)_control).ClientID + "')";
			}
		}

		/// <summary>
		/// Prepares a server response.
		/// </summary>
		/// <param name="eventArgument">A parameter passed to the server by the client.</param>
		/// <returns>An original request string</returns>
		public string ProcessRequest(string eventArgument)
		{
			// The argument must look like "id|value". Without a '|', IndexOf returns -1 and
			// Substring throws. A non-numeric id makes int.Parse throw.
			int idx = eventArgument.IndexOf("|");
			// The id is kept on the instance so the next PrepareResponse call can echo it back.
			// ProcessRequest therefore has to run first.
			_requestId = int.Parse(eventArgument.Substring(0, idx));
			string rvalue = eventArgument.Substring(idx+1);

			return rvalue;
		}

		/// <summary>
		/// Prepares a response to the client.
		/// </summary>
		/// <param name="parameter">A parameter to be sent to the client.</param>
		/// <returns>A string that contains the request id and the response.</returns>
		public string PrepareResponse(string parameter)
		{
			// The 'k' marker tells the client script that the call succeeded. For request id 7 and
			// "ok", the reply is "k7|ok".
			return "k"+_requestId+"|"+parameter;
		}

		/// <summary>
		/// Prepares a response to the client indicating the error occured.
		/// </summary>
		/// <param name="exception">An exception to be sent to the client.</param>
		/// <returns>A string representing an exception.</returns>
		public string PrepareResponse(System.Exception exception)
		{
			// Only the exception's message is sent, after the 'e' marker. A '|' inside the message
			// stays part of the payload, because the client splits only at the first '|'.
			return "e" + _requestId + "|" + exception.Message;
		}

		/// <summary>
		/// Gets a request id.
		/// </summary>
		public int RequestId
		{
			get
			{
				return _requestId;
			}
		}

		/// <summary>
		/// Gets a Page object
		/// </summary>
		private Page Page
		{
			get
			{
				return ((WebControl)this._control).Page;
			}
		}
	}
}

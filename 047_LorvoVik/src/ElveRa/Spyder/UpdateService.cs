using System;
using System.ComponentModel;
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace LorvoVik.Spyder
{
	/// <summary>
	/// Client of the update service (SOAP), with the calls ElveRa makes and their Begin/End pairs.
	/// The address is the setting LorvoVik_Spyder_UpdateService of the program's config file.
	/// </summary>
	[WebServiceBinding(Name = "UpdateServiceSoap", Namespace = UpdateService.Ns)]
	[DesignerCategory("code")]
	public class UpdateService : SoapHttpClientProtocol
	{
		internal const string Ns = "http://tempuri.org/";

		public UpdateService()
		{
			Url = ConfigurationManager.AppSettings["LorvoVik_Spyder_UpdateService"];
		}

		/// <summary>
		/// Whether the service answers, at start-up.
		/// </summary>
		[SoapDocumentMethod(Ns + "CheckInitial", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public bool CheckInitial()
		{
			return (bool)Invoke("CheckInitial", new object[0])[0];
		}

		public IAsyncResult BeginCheckInitial(AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("CheckInitial", new object[0], callback, asyncState);
		}

		public bool EndCheckInitial(IAsyncResult asyncResult)
		{
			return (bool)EndInvoke(asyncResult)[0];
		}

		/// <summary>
		/// Whether the service answers, before a check for updates.
		/// </summary>
		[SoapDocumentMethod(Ns + "CheckConnect", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public bool CheckConnect()
		{
			return (bool)Invoke("CheckConnect", new object[0])[0];
		}

		public IAsyncResult BeginCheckConnect(AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("CheckConnect", new object[0], callback, asyncState);
		}

		public bool EndCheckConnect(IAsyncResult asyncResult)
		{
			return (bool)EndInvoke(asyncResult)[0];
		}

		/// <summary>
		/// The readme of the product's latest build.
		/// </summary>
		[SoapDocumentMethod(Ns + "getReadme", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getReadme(string prefix)
		{
			return (string)Invoke("getReadme", new object[] { prefix })[0];
		}

		public IAsyncResult BegingetReadme(string prefix, AsyncCallback callback, object asyncState)
		{
			return BeginInvoke("getReadme", new object[] { prefix }, callback, asyncState);
		}

		public string EndgetReadme(IAsyncResult asyncResult)
		{
			return (string)EndInvoke(asyncResult)[0];
		}

		/// <summary>
		/// The address of the product's latest drop; empty when there is none.
		/// </summary>
		[SoapDocumentMethod(Ns + "getLatest", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getLatest(string prefix)
		{
			return (string)Invoke("getLatest", new object[] { prefix })[0];
		}

		/// <summary>
		/// The address of the product's last drop in a quarter such as "20053".
		/// </summary>
		[SoapDocumentMethod(Ns + "getLatestQuarter", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getLatestQuarter(string prefix, string quarter)
		{
			return (string)Invoke("getLatestQuarter", new object[] { prefix, quarter })[0];
		}

		/// <summary>
		/// Whether a drop exists at that address.
		/// </summary>
		[SoapDocumentMethod(Ns + "ValidatePath", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public bool ValidatePath(string path)
		{
			return (bool)Invoke("ValidatePath", new object[] { path })[0];
		}
	}
}

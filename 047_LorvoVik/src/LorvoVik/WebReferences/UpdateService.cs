/*
 * Wraps the update service's operations in a SoapHttpClientProtocol client whose URL comes from
 * the application settings. Each operation has a blocking method, which passes its arguments to
 * Invoke by operation name and casts the first result. It also has an ...Async method, which hands
 * the arguments to Call; Call starts InvokeAsync and, on completion, raises the matching event
 * with typed args. ServiceCompletedEventArgs<T> carries the error, cancellation flag, user state
 * and results, and reading Result rethrows a stored error or cancellation.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace LorvoVik.com.veltenor.prerelease
{
	/// <summary>
	/// The client of the product-update web service (SOAP 1.1): each operation is called with
	/// "...Async" and answers through its "...Completed" event. The address is the
	/// LorvoVik_com_veltenor_prerelease_UpdateService setting of the program's .config file.
	/// </summary>
	[WebServiceBinding(Name = "UpdateServiceSoap", Namespace = Ns)]
	public class UpdateService : SoapHttpClientProtocol
	{
		/// <summary>
		/// Each SoapDocumentMethod action is this namespace followed by the operation name, and
		/// requests and responses use it as their element namespace.
		/// </summary>
		private const string Ns = "http://veltenor.com/UpdateService/";

		public UpdateService()
		{
			// The setting is read once, when the client is created, so changing it later affects
			// only clients made afterwards.
			Url = global::LorvoVik.Properties.Settings.Default.LorvoVik_com_veltenor_prerelease_UpdateService;
		}

		/// <summary>
		/// Call reads these events when an operation ends, not when it starts. A handler attached
		/// after an ...Async call but before it completes still receives the result.
		/// </summary>
		public event EventHandler<CheckInitialCompletedEventArgs> CheckInitialCompleted;
		public event EventHandler<getProductsCompletedEventArgs> getProductsCompleted;
		public event EventHandler<getLatestCompletedEventArgs> getLatestCompleted;
		public event EventHandler<getLatestQuarterCompletedEventArgs> getLatestQuarterCompleted;
		public event EventHandler<getAvailableCompletedEventArgs> getAvailableCompleted;
		public event EventHandler<getTextFileCompletedEventArgs> getTextFileCompleted;
		public event EventHandler<getFileListCompletedEventArgs> getFileListCompleted;
		public event EventHandler<getReadmeCompletedEventArgs> getReadmeCompleted;

		/// <summary>
		/// Invoke finds the method's SOAP metadata by the name string, so the string must stay
		/// equal to the C# method name.
		/// </summary>
		[SoapDocumentMethod(Ns + "CheckInitial", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public bool CheckInitial()
		{
			// Invoke returns the response values in order; index 0 is the return value, cast to
			// bool here and to string in the other operations.
			return (bool)Invoke("CheckInitial", new object[0])[0];
		}

		[SoapDocumentMethod(Ns + "getProducts", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getProducts(string param)
		{
			return (string)Invoke("getProducts", new object[] { param })[0];
		}

		[SoapDocumentMethod(Ns + "getLatest", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getLatest(string prefix)
		{
			return (string)Invoke("getLatest", new object[] { prefix })[0];
		}

		[SoapDocumentMethod(Ns + "getLatestQuarter", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getLatestQuarter(string prefix, string yearV)
		{
			return (string)Invoke("getLatestQuarter", new object[] { prefix, yearV })[0];
		}

		[SoapDocumentMethod(Ns + "getAvailable", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getAvailable(string prefix, string filter)
		{
			return (string)Invoke("getAvailable", new object[] { prefix, filter })[0];
		}

		[SoapDocumentMethod(Ns + "getTextFile", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getTextFile(string prefix, string yearV, string fileName)
		{
			return (string)Invoke("getTextFile", new object[] { prefix, yearV, fileName })[0];
		}

		[SoapDocumentMethod(Ns + "getFileList", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getFileList(string prefix, string yearV)
		{
			return (string)Invoke("getFileList", new object[] { prefix, yearV })[0];
		}

		[SoapDocumentMethod(Ns + "getReadme", RequestNamespace = Ns, ResponseNamespace = Ns)]
		public string getReadme(string prefix)
		{
			return (string)Invoke("getReadme", new object[] { prefix })[0];
		}

		/// <summary>
		/// userState comes back as UserState in the completed event args, letting a caller tell its
		/// outstanding calls apart.
		/// </summary>
		public void CheckInitialAsync(object userState)
		{
			// The first lambda defers reading the event field until completion; the second builds
			// the operation's own args type from the raw InvokeCompletedEventArgs.
			Call("CheckInitial", new object[0], userState, () => CheckInitialCompleted, a => new CheckInitialCompletedEventArgs(a));
		}

		public void getProductsAsync(string param, object userState)
		{
			Call("getProducts", new object[] { param }, userState, () => getProductsCompleted, a => new getProductsCompletedEventArgs(a));
		}

		public void getLatestAsync(string prefix, object userState)
		{
			Call("getLatest", new object[] { prefix }, userState, () => getLatestCompleted, a => new getLatestCompletedEventArgs(a));
		}

		public void getLatestQuarterAsync(string prefix, string yearV, object userState)
		{
			Call("getLatestQuarter", new object[] { prefix, yearV }, userState, () => getLatestQuarterCompleted, a => new getLatestQuarterCompletedEventArgs(a));
		}

		public void getAvailableAsync(string prefix, string filter, object userState)
		{
			Call("getAvailable", new object[] { prefix, filter }, userState, () => getAvailableCompleted, a => new getAvailableCompletedEventArgs(a));
		}

		public void getTextFileAsync(string prefix, string yearV, string fileName, object userState)
		{
			Call("getTextFile", new object[] { prefix, yearV, fileName }, userState, () => getTextFileCompleted, a => new getTextFileCompletedEventArgs(a));
		}

		public void getFileListAsync(string prefix, string yearV, object userState)
		{
			Call("getFileList", new object[] { prefix, yearV }, userState, () => getFileListCompleted, a => new getFileListCompletedEventArgs(a));
		}

		public void getReadmeAsync(string prefix, object userState)
		{
			Call("getReadme", new object[] { prefix }, userState, () => getReadmeCompleted, a => new getReadmeCompletedEventArgs(a));
		}

		// starts an operation; when it ends, raises the event that handler gives with the args that make builds
		private void Call<T>(string method, object[] args, object userState, Func<EventHandler<T>> handler, Func<InvokeCompletedEventArgs, T> make)
			where T : EventArgs
		{
			// InvokeAsync hands its completion args to this callback as an object, hence the cast;
			// when no handler is attached, the result is dropped.
			InvokeAsync(method, args, delegate(object arg)
			{
				EventHandler<T> h = handler();
				if (h != null)
					h(this, make((InvokeCompletedEventArgs)arg));
			}, userState);
		}
	}

	/// <summary>
	/// The end of an operation: its result, or the error or cancellation that ended it.
	/// </summary>
	public class ServiceCompletedEventArgs<T> : AsyncCompletedEventArgs
	{
		/// <summary>
		/// Raw response values copied from InvokeCompletedEventArgs; index 0 holds the return value
		/// when the call succeeded.
		/// </summary>
		private readonly object[] _results;

		internal ServiceCompletedEventArgs(InvokeCompletedEventArgs e)
			: base(e.Error, e.Cancelled, e.UserState)
		{
			_results = e.Results;
		}

		public T Result
		{
			get
			{
				// Throws a TargetInvocationException wrapping the stored error, or an
				// InvalidOperationException if the call was cancelled, before the results are
				// touched, since they may be absent then.
				RaiseExceptionIfNecessary();
				return (T)_results[0];
			}
		}
	}

	/// <summary>
	/// Each ...CompletedEventArgs class fixes one operation's result type: bool for CheckInitial,
	/// string for every other operation.
	/// </summary>
	public class CheckInitialCompletedEventArgs : ServiceCompletedEventArgs<bool>
	{
		internal CheckInitialCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}

	public class getProductsCompletedEventArgs : ServiceCompletedEventArgs<string>
	{
		internal getProductsCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}

	public class getLatestCompletedEventArgs : ServiceCompletedEventArgs<string>
	{
		internal getLatestCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}

	public class getLatestQuarterCompletedEventArgs : ServiceCompletedEventArgs<string>
	{
		internal getLatestQuarterCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}

	public class getAvailableCompletedEventArgs : ServiceCompletedEventArgs<string>
	{
		internal getAvailableCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}

	public class getTextFileCompletedEventArgs : ServiceCompletedEventArgs<string>
	{
		internal getTextFileCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}

	public class getFileListCompletedEventArgs : ServiceCompletedEventArgs<string>
	{
		internal getFileListCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}

	public class getReadmeCompletedEventArgs : ServiceCompletedEventArgs<string>
	{
		internal getReadmeCompletedEventArgs(InvokeCompletedEventArgs e) : base(e) { }
	}
}

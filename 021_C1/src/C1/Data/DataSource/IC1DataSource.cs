using System;
using System.Collections;
using System.Collections.Generic;
using C1.Data.ClientDb;
using C1.Data.DataSource.Loaders;
using SmartAssembly.Attributes;

namespace C1.Data.DataSource
{
	/// <summary>
	/// Interface implemented by C1DataSource.
	/// </summary>
	[DoNotObfuscateType]
	[DoNotPruneType]
	internal interface IC1DataSource
	{
		/// <summary>
		/// Gets the DataSourceScope specified in XAML.
		/// </summary>
		C1DataSourceScope DataSourceScope { get; }

		/// <summary>
		/// Gets the counter of nested BeginInit calls. If positive, C1DataSource.EndInit
		/// is still expected to be called.
		/// </summary>
		int BeginInitDepth { get; }

		/// <summary>
		/// True if design-time data is being set to display just one element.
		/// </summary>
		bool SingleElementDesignData { get; }

		/// <summary>
		/// Collection of the Views.
		/// </summary>
		IEnumerable ViewSources { get; }

		/// <summary>
		/// Collection of all IEnumerable properties found in C1DataSource (including ViewSources).
		/// </summary>
		IEnumerable ViewSourceCollection { get; }

		/// <summary>
		/// The CLR type of the declared context class (could be base class of the actual class).
		/// </summary>
		Type ContextType { get; }

		/// <summary>
		/// Gets the client scope of the data source.
		/// </summary>
		ClientScope ClientScope { get; }

		/// <summary>
		/// Retrieves the DataLoadSettings from the ContextInfo (if there is one).
		/// </summary>
		void InitFromPropertyBag();

		/// <summary>
		/// Loads the C1DataSource.
		/// </summary>
		void Load();

		/// <summary>
		/// Reloads the C1DataSource.
		/// </summary>
		void Refresh();
	}
}

/*
 * Disposable view input exposing its view and owner, a listening start, a change log with a
 * resettable pointer, and path notification requests.
 */
using System;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.LiveViews
{
	[DoNotObfuscateType, DoNotPruneType]
	internal interface IViewArgument: IDisposable
	{
		void ResetChangePointer();

		bool LogHasChanges
		{ get; }

		ViewImpl View
		{ get; }

		void StartListening();

		ViewImpl Owner
		{ get; }

		void RequestChangeNotificationsFor(PropertyPath path);
	}
}

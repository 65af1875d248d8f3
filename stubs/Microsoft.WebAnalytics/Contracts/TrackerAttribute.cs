// Stand-in for the web-analytics framework's TrackerAttribute: exports a track handler for the
// framework's composition, with the control type it handles as metadata.
using System;
using System.ComponentModel.Composition;

namespace Microsoft.WebAnalytics.Contracts
{
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class TrackerAttribute : ExportAttribute
	{
		public TrackerAttribute(Type controlType)
			: base(typeof(ITrackHandler))
		{
			ControlType = controlType;
		}

		public Type ControlType { get; private set; }
	}

	/// <summary>The metadata of a handler's export.</summary>
	public interface ITrackerMetadata
	{
		Type ControlType { get; }
	}
}

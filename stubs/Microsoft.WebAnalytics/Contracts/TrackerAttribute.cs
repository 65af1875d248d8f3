// Stand-in for the web-analytics framework's attribute that exports a track handler (through the
// framework's composition) for the elements of one type.
using System;
using System.ComponentModel.Composition;

namespace Microsoft.WebAnalytics.Contracts
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TrackerAttribute : ExportAttribute
    {
        public TrackerAttribute(Type trackerType)
            : base(typeof(ITrackHandler))
        {
            TrackerType = trackerType;
        }

        /// <summary>The type of the elements whose events the handler takes.</summary>
        public Type TrackerType { get; private set; }
    }
}

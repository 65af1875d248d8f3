/*
 * Lets callers suspend and later resume listener tracking, used as a pair.
 */
namespace C1.LiveLinq.Listeners
{
	internal interface IWithDeferredMode
	{
		void SuspendListenerTracking();

		void ResumeListenerTracking();
	}
}

using System.ComponentModel.Design;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Specifies the animation effect.
	/// </summary>
	public enum AnimationEffect
	{
		/// <summary>
		/// No animation effect.
		/// </summary>
		None = 0,
		/// <summary>
		/// Fade-in effect.
		/// </summary>
		FadeIn = 1,
		/// <summary>
		/// Fade-out effect.
		/// </summary>
		FadeOut = 2,
		/// <summary>
		/// Scroll-in from the top.
		/// </summary>
		ScrollInFromTop = 3,
		/// <summary>
		/// Scroll-in from the right.
		/// </summary>
		ScrollInFromRight = 4,
		/// <summary>
		/// Scroll-in from the bottom.
		/// </summary>
		ScrollInFromBottom = 5,
		/// <summary>
		/// Scroll-in from the left.
		/// </summary>
		ScrollInFromLeft = 6,
		/// <summary>
		/// Scroll-out to the top.
		/// </summary>
		ScrollOutToTop = 7,
		/// <summary>
		/// Scroll-out to the right.
		/// </summary>
		ScrollOutToRight = 8,
		/// <summary>
		/// Scroll-out to the bottom.
		/// </summary>
		ScrollOutToBottom = 9,
		/// <summary>
		/// Scroll-out to the left.
		/// </summary>
		ScrollOutToLeft = 10,
		/// <summary>
		/// Values from here on carry no documentation; numeric values are fixed, so reordering
		/// changes what stored or serialized numbers mean.
		/// </summary>
		Fold = 11,
		UnFold = 12,
		OpenVertically = 13,
		CloseVertically = 14,
		OpenHorizontally = 15,
		CloseHorizontally = 16,
		Shake = 17,
		Bounce = 18,
		DropInFromTop = 19,
		DropInFromRight = 20,
		DropInFromBottom = 21,
		DropInFromLeft = 22,
		DropOutToTop = 23,
		DropOutToRight = 24,
		DropOutToBottom = 25,
		DropOutToLeft = 26
	}

	/// <summary>
	/// Specifies the easing type.
	/// </summary>
	public enum Easing
	{
		/// <summary>
		/// Numbering starts at 1, so the default value 0 of this enum matches no named member.
		/// </summary>
		EaseOutElastic = 1,
		EaseInElastic = 2,
		EaseInOutElastic = 3,
		EaseOutBounce = 4,
		EaseInBounce = 5,
		EaseInOutBounce = 6,
		EaseOutExpo = 7,
		EaseInExpo = 8,
		EaseInOutExpo = 9,
		EaseOutQuad = 10,
		EaseInQuad = 11,
		EaseInOutQuad = 12,
		EaseOutSine = 13,
		EaseInSine = 14,
		EaseInOutSine = 15,
		EaseOutCirc = 16,
		EaseInCirc = 17,
		EaseInOutCirc = 18,
		EaseOutCubic = 19,
		EaseInCubic = 20,
		EaseInOutCubic = 21,
		EaseOutQuint = 22,
		EaseInQuint = 23,
		EaseInOutQuint = 24,
		EaseOutBack = 25,
		EaseInBack = 26,
		EaseInOutBack = 27,
		EaseOutQuart = 28,
		EaseInQuart = 29,
		EaseInOutQuart = 30,
		EaseLinear = 31,
	}
}

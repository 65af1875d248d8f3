using System.Windows;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Carries the original routed args, plus a flag that tells right taps apart from left taps.
    /// </summary>
    public class C1TappedEventArgs : C1InputEventArgs
    {
        public C1TappedEventArgs(RoutedEventArgs originalArgs, bool isRightTapped = false)
            : base(originalArgs)
        {
            this.IsRightTapped = isRightTapped;
        }

        public bool IsRightTapped { get; private set; }
    }
}

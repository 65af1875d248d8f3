#if WPF
namespace C1.WPF.RichTextBox
#else
namespace FennoRa.RichTextBox
#endif 
{
    /// <summary>
    /// Represents the tool that can be updated.
    /// </summary>
    public interface IUpdateableTool
    {
        /// <summary>
        /// Updates the tool state.
        /// </summary>
        void Update();
    }
}

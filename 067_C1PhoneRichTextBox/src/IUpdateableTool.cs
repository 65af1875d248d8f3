namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Interface for tools to update their states.
    /// </summary>
    public interface IUpdateableTool
    {
        /// <summary>
        /// Update state.
        /// </summary>
        void Update();
    }
}

namespace FennoRa.SpellChecker
{
    // delegates
    
    /// <summary>
    /// Represents a method that will handle the <see cref="C1SpellChecker.CheckControlCompleted"/> event.
    /// </summary>
    public delegate void CheckControlCompletedEventHandler(object sender, CheckControlCompletedEventArgs e);
    /// <summary>
    /// Represents a method that will handle the <see cref="C1SpellChecker.OpeningContextMenu"/> event.
    /// </summary>
    public delegate void ContextMenuEventHandler(object sender, ContextMenuEventArgs e);
    /// <summary>
    /// Represents a method that will handle <see cref="C1SpellChecker.AutoReplace"/> event.
    /// </summary>
    public delegate void AutoReplaceEventHandler(object sender, AutoReplaceEventArgs e);
    /// <summary>
    /// Represents a method that will handle <see cref="C1SpellChecker.OpeningBadWord"/> event.
    /// </summary>
    public delegate void BadWordEventHandler(object sender, BadWordEventArgs e);
}

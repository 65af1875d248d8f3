using System.Windows.Media;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Defines options affecting spell-checking behavior.
    /// </summary>
    public class SpellOptions
    {
        // ** fields

        private C1SpellChecker _spell;
        /// <summary>
        /// Changes to these settings redraw only through RefreshMonitors, so a setter that skips it
        /// leaves the shown underlines stale.
        /// </summary>
        private IgnoreOptions _ignoreOptions;
        private bool _suggestionsInContextMenu;
        private int _maxSuggestions;
        private bool _activeSpellingEnabled;
        private Brush _wigglyBrush;
        private Color _underlineColor;

        // ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SpellOptions"/> class.
        /// </summary>
        /// <param name="spell">The <see cref="C1SpellChecker"/> that owns this object.</param>
        internal SpellOptions(C1SpellChecker spell)
        {
            _spell = spell;
            _ignoreOptions = IgnoreOptions.Default;
            _suggestionsInContextMenu = true;
            // This is the default cap on context-menu suggestions.
            _maxSuggestions = 6;
            _activeSpellingEnabled = true;
            _underlineColor = Colors.Red;
        }

        // ** object model

        /// <summary>
        /// Gets or sets a value that determines whether suggestions for misspelled words
        /// are shown in the spell-checker context menu.
        /// </summary>
        public bool ShowSuggestionsInContextMenu
        {
            get { return _suggestionsInContextMenu; }
            // The menu reads this value each time it opens, so existing underlines don't need
            // redrawing.
            set { _suggestionsInContextMenu = value; } // no refresh necessary...
        }

        /// <summary>
        /// Gets or sets the maximum number of suggestions for misspelled words
        /// that are shown in the spell-checker context menu.
        /// </summary>
        public int MaxSuggestionsInContextMenu
        {
            get { return _maxSuggestions; }
            set { _maxSuggestions = value; } // no refresh necessary...
        }

        /// <summary>
        /// Gets or sets a value indicating which words should be ignored by the spell-checker.
        /// </summary>
        public IgnoreOptions Ignore
        {
            get { return _ignoreOptions; }
            set
            {
                if (_ignoreOptions != value)
                {
                    _ignoreOptions = value;
                    RefreshMonitors(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to activate automatic spell-checking.
        /// </summary>
        public bool ActiveSpellingEnabled
        {
            get { return _activeSpellingEnabled; }
            set
            {
                if (_activeSpellingEnabled != value)
                {
                    // Refresh with false while active spelling is still on, so the old underlines
                    // are removed. Then refresh with true after the switch, which draws new ones
                    // only if spelling is now enabled.
                    RefreshMonitors(false);
                    _activeSpellingEnabled = value;
                    RefreshMonitors(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used to draw the spell-checking underlines.
        /// </summary>
        public Color UnderlineColor
        {
            get { return _underlineColor; }
            set
            {
                if (value != _underlineColor)
                {
                    _underlineColor = value;
                    // The cached brush holds the old colour, so it is dropped here and rebuilt
                    // lazily by GetWigglyBrush.
                    _wigglyBrush = null;
                    RefreshMonitors(true);
                }
            }
        }

        /// <summary>
        /// Returns a string that represents the current object. 
        /// </summary>
        public override string ToString()
        {
            return "(SpellOptions)"; // default object.ToString returns fully-qualified type name, which is too long
        }

        // ** implementation
        
        internal Brush GetWigglyBrush()
        {
            if (_wigglyBrush == null)
            {
                _wigglyBrush = new SolidColorBrush(UnderlineColor);
            }
            return _wigglyBrush;
        }
        /// <summary>
        /// While active spelling is off, nothing is refreshed, since no underlines are drawn.
        /// </summary>
        private void RefreshMonitors(bool underline)
        {
            if (_activeSpellingEnabled)
            {
                _spell.RefreshAllMonitors(underline);
            }
        }
    }
}

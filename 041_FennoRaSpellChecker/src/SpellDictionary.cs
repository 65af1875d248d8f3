using System;
using System.Collections.Generic;
using System.Windows;
using System.Net;
using System.IO;

namespace FennoRa.SpellChecker
{
	/// <summary>
	/// Encapsulates a dictionary for a specific language.
	/// </summary>
	public abstract class SpellDictionaryBase : ISpellDictionary
	{
		/// <summary>
		/// Specifies the load state of a dictionary.
		/// </summary>
		protected DictionaryState m_state;

		/// <summary>
		/// Specifies whether the dictionary is enabled for spell checking.
		/// </summary>
		protected bool m_enabled;

		/// <summary>
		/// The C1SpellChecker parent obtained from calling constructor.
		/// </summary>
		protected C1SpellChecker m_spell;

        /// <summary>
        /// Dictionaries start enabled. The state keeps its default until a load sets it.
        /// </summary>
        internal SpellDictionaryBase(C1SpellChecker spell)
		{
			this.m_spell = spell;
			this.m_enabled = true;
		}

        /// <summary>
        /// Gets or sets a value indicating whether the dictionary is enabled for checking.
        /// </summary>
		public virtual bool Enabled
		{
			get
			{
				return this.m_enabled;
			}

			set
			{
				this.m_enabled = value;
			}
		}

        /// <summary>
        /// Gets the load state of the dictionary.
        /// </summary>
		public DictionaryState State
		{
			get
			{
				return this.m_state;
			}
			set
			{
				this.m_state = value;
			}
		}


        /// <summary>
        /// Validates whether the dictionary is enabled and loaded.
        /// </summary>
        public bool EnsureLoaded()
        {
            // Both conditions are needed; a loaded but disabled dictionary reports false, and
            // Contains then matches nothing.
            return (this.State == DictionaryState.Loaded) && this.Enabled;
        }

		/// <summary>
		/// Rapidly determins whether a word exists in the dictionary.
		/// </summary>
		/// <param name="word">The word to look up.</param>
		/// <returns>Returns true if the  spcified word is a registered word, false otherwise.</returns>
        public abstract bool Contains(string word);

		/// <summary>
		/// Loads a word dictionary from a specified stream.
		/// </summary>
		/// <param name="stream">The stream that stores the dictionary. Currently only support ZIP stream.</param>
		/// <returns>True if the dictionary is loaded successfully, false otherwise.</returns>
        public abstract bool Load(Stream stream);

        /// <summary>
        /// Asynchronous load a word dictionary from the specified URI.
        /// </summary>
        /// <param name="uri"></param>
		public void LoadAsync(String uri)
		{
			LoadAsync(Extensions.GetAbsoluteUri(uri));
		}

        /// <summary>
        /// Asynchronous load a word dictionary from the specified URI.
        /// </summary>
        /// <param name="uri"></param>
		public void LoadAsync(Uri uri)
		{
			var wc = new WebClient();
			wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
			wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
			wc.OpenReadAsync(uri);
		}

		void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			this.OnLoadProgressChanged(e);
		}

		void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
		{
			// On a download error nothing is loaded and the previous words and state stay as they
			// were. LoadCompleted still fires, so listeners must check e.Error.
			if (e.Error == null)
			{
				// Load runs on the completion callback and replaces the word list in place.
				this.Load(e.Result);
			}
			this.OnLoadCompleted(e);
		}

		/// <summary>
		/// Occur when the progress of a dictionary loading has changed.
		/// </summary>
		public event DownloadProgressChangedEventHandler LoadProgressChanged;
		/// <summary>
		/// Fires the <see cref="LoadProgressChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected void OnLoadProgressChanged(DownloadProgressChangedEventArgs e)
		{
			if (LoadProgressChanged != null)
				LoadProgressChanged(this, e);
		}

		/// <summary>
		/// Occur when the load of a dictionary is completed
		/// </summary>
		public event OpenReadCompletedEventHandler LoadCompleted;
		/// <summary>
		/// Fires the <see cref="LoadCompleted"/> event
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected void OnLoadCompleted(OpenReadCompletedEventArgs e)
		{
			if (LoadCompleted != null)
				LoadCompleted(this, e);
		}
	}


	/// <summary>
	/// Encapsulates a dictionary for a specific language.
	/// </summary>
    public class SpellDictionary : SpellDictionaryBase
	{
		const string MAIN_DICTIONARY = "";
		static Dictionary<string, DictionaryEntries> _wordLists = new Dictionary<string, DictionaryEntries>();

		internal string _password;
		internal DictionaryEntries _entries;
		internal List<string> _ignoreSuffixes;
		internal List<string> _ignorePrefixes;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpellDictionary"/> class.
        /// </summary>
        /// <param name="spell"></param>
        internal SpellDictionary(C1SpellChecker spell)
			: base(spell)
		{
			this._ignoreSuffixes = new List<string>();
			// A trailing "'s" is stripped before a second lookup, so "John's" is accepted when
			// "John" is registered. The match ignores case.
			this._ignoreSuffixes.Add("'s");
			this._ignorePrefixes = new List<string>();

			this.Enabled = true;
			// Setting the password through the property resets the state to Empty, so a new
			// dictionary always needs a Load call first.
			this.Password = String.Empty;
		}

        /// <summary>
        /// Gets or sets the password used to open an encrypted dictionary.
        /// </summary>
        /// <remarks>This property must be set before loading the encrypted dictionary.</remarks>
        public virtual string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                // Any real change drops the loaded words, because they were read with the old
                // password. Set the password before calling Load or LoadAsync.
                if (this._password != value)
                {
                    this._password = value;
                    this.m_state = DictionaryState.Empty;
                    this._entries = null;
                }
            }
        }

        /// <summary>
        /// Gets the number of words in the dictionary.
        /// </summary>
        public int WordCount
        {
            get
            {
                if (this._entries == null)
                    return 0;
                return this._entries.Count;
            }
        }

        /// <summary>
        /// Rapidly determins whether a word exists in the dictionary.
        /// </summary>
        /// <param name="word">The word to look up.</param>
        /// <returns>Returns true if the  spcified word is a registered word, false otherwise.</returns>
        public override bool Contains(string word)
		{
            // An unloaded or disabled dictionary contains nothing, so every word falls through to
            // the other sources.
            if (!this.EnsureLoaded())
                return false;
            // An empty or null word counts as present.
            if (string.IsNullOrEmpty(word))
                return true;
			if (this._entries.Contains(word))
				return true;

			bool found = false;
			// Backquote and curly apostrophe become a plain apostrophe, so "don`t" and "don’t"
			// match "don't".
			if (word.IndexOf('`') > -1)
			{
				word = word.Replace('`', '\'');
				found = true;
			}
			if (word.IndexOf('’') > -1)
            {
                word = word.Replace('’', '\'');
                found = true;
            }
			// Only the first matching prefix and the first matching suffix are removed, never more
			// than one of each.
			foreach (string prefix in this._ignorePrefixes)
                if (word.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    word = word.Substring(prefix.Length);
                    found = true;
                    break;
                }
			foreach (string suffix in this._ignoreSuffixes)
                if (word.EndsWith(suffix, StringComparison.InvariantCultureIgnoreCase))
                {
                    word = word.Substring(0, word.Length - suffix.Length);
                    found = true;
                    break;
                }

			//single return could perform double check to the dictionary but is cleaner
            return found && this._entries.Contains(word);
        }

        /// <summary>
        /// Loads a word dictionary from a specified stream.
        /// </summary>
        /// <param name="stream">The stream that stores the dictionary. Currently only support ZIP stream.</param>
        /// <returns>True if the dictionary is loaded successfully, false otherwise.</returns>
        public override bool Load(Stream stream)
        {
            // The state goes to Empty before the list is swapped, so Contains returns false during
            // the load instead of reading a half-filled list.
            this.State = DictionaryState.Empty;
            this._entries = null;
            // Initial capacity for the word table. It sizes the storage in advance and does not
            // limit the number of words.
            this._entries = new DictionaryEntries(150000);
            // The entries report the resulting state, e.g. a failure with a wrong password leaves
            // the dictionary not Loaded.
            this.State = this._entries.Load(this, this.Password, stream);
            // Listeners are told the dictionary changed whether or not the load worked.
            this.m_spell.RefreshAllMonitors(true);
            return this.State == DictionaryState.Loaded;
        }

	}
}

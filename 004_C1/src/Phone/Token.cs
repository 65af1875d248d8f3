using System;
using System.Collections.Generic;
using System.Globalization;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Represents a base substitution entity in mask (like prompt handler or literal holder).
    /// </summary>
    internal abstract class MaskToken
    {
        private readonly string _originalSymbol;
        private readonly TokenizedMask _ownerMask;

        /// <summary>
        /// Nesting is not counted: BeginEdit acts only at zero, so one EndEdit or CancelEdit ends
        /// the session.
        /// </summary>
        private int _editCounter;

        /// <summary>
        /// Constructs MaskToken with the specified owner mask and original symbol.
        /// </summary>
        public MaskToken(TokenizedMask ownerMask, string symbol)
        {
            this._ownerMask = ownerMask;
            this._originalSymbol = symbol;
        }

        /// <summary>
        /// Gets the owner object.
        /// </summary>
        public TokenizedMask OwnerMask
        {
            get
            {
                return this._ownerMask;
            }
        }

        /// <summary>
        /// Indicates if this token is a literal.
        /// </summary>
        public abstract bool IsLiteral
        {
            get;
        }

        /// <summary>
        /// Indicates if the symbol can be applied to this token.
        /// </summary>
        /// <param name="symbol">The symbol to be validated.</param>
        /// <returns>True if symbol matches this mask token.</returns>
        public abstract bool MatchSymbol(string symbol);

        /// <summary>
        /// Returns the actual symbol this token reflects.
        /// </summary>
        public abstract string OutputSymbol
        {
            get;
        }

        /// <summary>
        /// Gets the original symbol this token is constructed with.
        /// </summary>
        public string OriginalSymbol
        {
            get
            {
                return this._originalSymbol;
            }
        }

        /// <summary>
        /// Gets the culture of this token (identical to the culture of the owner mask).
        /// </summary>
        protected CultureInfo Culture
        {
            get
            {
                return OwnerMask.Culture;
            }
        }

        internal void BeginEdit()
        {
            // A second BeginEdit during an edit does nothing, so proposed values already written
            // are not reset.
            if (_editCounter == 0)
            {
                _editCounter++;
                BeginEditInternal();
            }
        }

        internal void EndEdit()
        {
            if (_editCounter > 0)
            {
                _editCounter--;
                if (_editCounter == 0)
                    EndEditInternal();
            }
        }

        internal void CancelEdit()
        {
            if (_editCounter > 0)
            {
                // Cancel resets the counter fully, so a later EndEdit does nothing and the stored
                // value stays.
                _editCounter = 0;
                CancelEditInternal();
            }
        }

        internal bool IsEdit
        {
            get
            {
                return _editCounter > 0;
            }
        }

        protected virtual void BeginEditInternal()
        {
        }

        protected virtual void EndEditInternal()
        {
        }

        protected virtual void CancelEditInternal()
        {
        }
    }

    /// <summary>
    /// Represents a type holder for a prompt entity in mask.
    /// </summary>
    internal class PromptToken : MaskToken
    {
        private string _value;

        private bool? _isUppercase; 
        private readonly Func<string, bool> _matchDelegate;

        private string _proposedValue;

        /// <summary>
        /// Constructs prompt token with a specified owner mask and an original symbol.
        /// </summary>
        /// <param name="ownerMask"></param>
        /// <param name="symbol"></param>
        /// <param name="isUppercase"></param>
        public PromptToken(TokenizedMask ownerMask, string symbol, bool? isUppercase)
            : base(ownerMask, symbol)
        {
            _isUppercase = isUppercase;
            _matchDelegate = ownerMask.GetMatchPromptDelegate(symbol);
        }

        /// <summary>
        /// Returns false for prompts.
        /// </summary>
        public override bool IsLiteral
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the symbol should be in uppercase:
        /// null - no case transforms, true - uppercase, false - lowercase.
        /// </summary>
        public bool? IsUppercase
        {
            get
            {
                return this._isUppercase;
            }
        }

        /// <summary>
        /// Gets or sets value of the prompt symbol.
        /// </summary>
        public string Value
        {
            get
            {
                // During an edit reads return the proposed value, so the mask sees its uncommitted
                // changes; empty shows the presenter.
                string value = IsEdit ? _proposedValue : _value;
                return !string.IsNullOrEmpty(value) ?
                    value : OwnerMask.PromptPresenter;
            }
            set
            {
                // A reset symbol is stored as null, so the token reads as empty and renders as the
                // presenter.
                string newValue = OwnerMask.IsResetSymbol(value) ? null : value;
                bool? uppercaseSetting = IsUppercase;
                
                // Case conversion uses the owner culture, which can matter for letters such as
                // dotted and dotless I.
                if (newValue != null && uppercaseSetting != null)
                {
                    newValue = uppercaseSetting.Value ? newValue.ToUpper(Culture) : newValue.ToLower(Culture);
                }

                // Writes during an edit go only to the proposed value, so CancelEdit can drop
                // them.
                if (IsEdit)
                    _proposedValue = newValue;
                else
                    this._value = newValue;
            }
        }

        /// <summary>
        /// Gets data for this prompt symbol (either Value or prompt presenter if not defined).
        /// </summary>
        public override string OutputSymbol
        {
            get
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Gets if this prompt symbol has no value (returns prompt presenter).
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Emptiness reads the raw stored value, not Value, which would never be empty
                // because of the presenter fallback.
                return string.IsNullOrEmpty( IsEdit ? _proposedValue : _value );
            }
        }

        /// <summary>
        /// Gets method to test symbols passed with.
        /// </summary>
        protected Func<string, bool> MatchDelegate
        {
            get
            {
                return this._matchDelegate;
            }
        }

        /// <summary>
        /// Gets value that will be applied on the EndEdit (only if IsInEdit is true).
        /// </summary>
        protected string ProposedValue
        {
            get
            {
                return _proposedValue;
            }
        }

        /// <summary>
        /// Clears content of the token.
        /// </summary>
        public void ClearValue()
        {
            Value = null;
        }

        /// <summary>
        /// Indicates if the symbol (or prompt presenter/whitespace as reset char) can be applied to this token.
        /// </summary>
        /// <param name="symbol">The symbol to be validated.</param>
        /// <returns>True if symbol matches this mask prompt.</returns>
        public override bool MatchSymbol(string symbol)
        {
            // Reset symbols are checked first, since match delegates reject presenter or space
            // input.
            return OwnerMask.IsResetSymbol(symbol) || 
                MatchDelegate.Invoke(symbol);
        }

        protected override void BeginEditInternal()
        {
            base.BeginEditInternal();
            // The edit starts from the committed value so untouched tokens keep their content on
            // EndEdit.
            _proposedValue = _value;
        }

        protected override void EndEditInternal()
        {
            base.EndEditInternal();
            _value = _proposedValue;
        }

        protected override void CancelEditInternal()
        {
            base.CancelEditInternal();
            // Only the proposed value is dropped; the committed value is untouched by a cancel.
            _proposedValue = null;
        }
    }

    /// <summary>
    /// Represents a type holder for a literal entity in mask.
    /// </summary>
    internal class LiteralToken : MaskToken
    {
        /// <summary>
        /// Constructs prompt token with a specified owner mask and symbol.
        /// </summary>
        /// <param name="ownerMask"></param>
        /// <param name="symbol"></param>
        public LiteralToken(TokenizedMask ownerMask, string symbol)
            : base(ownerMask, symbol)
        {
        }

        /// <summary>
        /// Returns true.
        /// </summary>
        public override bool IsLiteral
        {
            get { return true; }
        }
        
        /// <summary>
        /// Returns original symbol, because all literals are controlled.
        /// </summary>
        public override string OutputSymbol
        {
            get { return this.OriginalSymbol; }
        }

        /// <summary>
        /// Indicates if the symbol can be applied to this token.
        /// </summary>
        /// <param name="symbol">The symbol to be validated.</param>
        /// <returns>True if symbol matches this mask literal.</returns>
        public override bool MatchSymbol(string symbol)
        {
            // Literal tokens match only the exact symbol they display, which is already
            // culture-translated.
            return symbol == OutputSymbol;
        }
    }

    /// <summary>
    /// Represents a list of tokens in the mask.
    /// </summary>
    internal class MaskTokenCollection : List<MaskToken>
    {
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    // DevNote: Cultural symbols with variable length are not supported

    /// <summary>
    /// Represents a entity representing input mask. Mask is processed by sequential literal/prompt symbol replacement. 
    /// </summary>
    internal class TokenizedMask
    {        
        #region Fields and props

        private const string DefaultPromptPresenter = "_";
        private CultureInfo _culture;

        /// <summary>
        /// Gets and sets culture to use.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return _culture ?? CultureInfo.CurrentCulture;
            }
            set
            {
                // Changing culture rebuilds literal tokens because culture-dependent literals may
                // translate differently.
                if (_culture != value)
                {
                    _culture = value;
                    UpdateCulture();
                }
            }
        }

        /// <summary>
        /// Gets tokens for this mask.
        /// </summary>
        public MaskTokenCollection Tokens
        {
            get
            {
                return _tokens;
            }
        }

        /// <summary>
        /// Gets and sets prompt presenter. 
        /// <para>If not specified then default prompt presenter is used.</para>
        /// </summary>
        public string PromptPresenter
        {
            get
            {
                return _promptPresenter;
            }
            set
            {
                // Only the first text element of the value is kept, so a multi-symbol presenter is
                // cut to one symbol; null or empty falls back to the underscore.
                _promptPresenter = string.IsNullOrEmpty(value) ?
                    DefaultPromptPresenter : CompositeTextUtils.ConvertToSymbolList(value)[0];
            }
        }

        /// <summary>
        /// Gets if the mask has no tokens.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Tokens.Count == 0;
            }
        }

        #endregion

        #region Core methods

        /// <summary>
        /// Indicates if the symbol matches any prompt.
        /// </summary>
        /// <param name="symbol">Symbol to be checked.</param>
        /// <returns>True if symbol is a prompt match.</returns>
        public bool IsPromptSymbol(string symbol)
        {
            return _symbolToMatchDelegateMap.ContainsKey(symbol);
        }

        /// <summary>
        /// Indicates if the symbol is a required prompt.
        /// </summary>
        /// <param name="symbol">Symbol to be checked.</param>
        /// <returns>True if symbol is a prompt match.</returns>
        public bool IsRequiredPromptSymbol(string symbol)
        {
            return _symbolToMatchDelegateMap[symbol].IsRequired;
        }

        /// <summary>
        /// Indicates if the symbol is a context dependen literal.
        /// </summary>
        /// <param name="symbol">Symbol to be checked.</param>
        /// <returns>True if symbol is a context dependen literal.</returns>
        public bool IsContextDependentLiteral(string symbol)
        {
            return _contextLiteralToValueDelegateMap.ContainsKey(symbol);
        }

        /// <summary>
        /// Modifies a context dependent literal to match its substitution.
        /// E.g. for '.' literal based on current culture will be "," etc.
        /// </summary>
        /// <param name="symbol">Symbol to translate.</param>
        /// <returns>The updated symbol.</returns>
        public string TranslateContextDependentLiteral(string symbol)
        {
            Func<string, TokenizedMask, string> matchDelegate;
            if (_contextLiteralToValueDelegateMap.TryGetValue(symbol, out matchDelegate))
            {
                return matchDelegate(symbol, this);
            }
            return symbol;
        }

        /// <summary>
        /// Indicates if the symbol is a control symbol (like auto upper/auto lower).
        /// </summary>
        /// <param name="symbol">Symbol to be checked.</param>
        /// <returns>True if symbol is a control match.</returns>
        public bool IsControlSymbol(string symbol)
        {
            switch (symbol)
            {
                case "<":
                case ">":
                case "|":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Indicates if the symbol is a custom prompt marker.
        /// </summary>
        /// <param name="symbol">Symbol to be checked.</param>
        /// <returns>True if symbol is custom prompt marker.</returns>
        public bool IsCustomPromptMarker(string symbol)
        {
            return symbol == ";";
        }

        /// <summary>
        /// Indicates if the symbol is a reset symbol.
        /// </summary>
        /// <param name="symbol">Symbol to be checked.</param>
        /// <returns>True if symbol is a reset symbol.</returns>
        public bool IsResetSymbol(string symbol)
        {
            // A prompt presenter or a space typed into a prompt clears that prompt instead of
            // being stored.
            return symbol == PromptPresenter || symbol == " ";
        }

        /// <summary>
        /// Updates mask based on an updated mask pattern. 
        /// </summary>
        /// <param name="maskSymbols">Mask symbols.</param>
        /// <param name="tryToKeepContent">Tries to preserve content.</param>
        public void UpdateMask(IList<string> maskSymbols, bool tryToKeepContent)
        {
            // The raw mask is stored so a later culture change can rebuild tokens from it.
            _maskSymbols = maskSymbols;

            IList<string> textBackup = null;

            // Content is captured before Tokens.Clear, since it lives in the tokens; only prompt
            // values are kept, not literals.
            if (tryToKeepContent)
                textBackup = GetTextSymbols(MaskFormat.ExcludePromptAndLiterals);

            Tokens.Clear();

            bool? uppercaseControl = null;
            bool isLiteralMarker = false;
            for (int symbolIdx = 0; symbolIdx < maskSymbols.Count; symbolIdx++)
            {
                string symbol = maskSymbols[symbolIdx];

                bool addedSymbol = true;

                // After a backslash the next symbol is always a literal, even if it is a prompt,
                // control or marker symbol.
                if (!isLiteralMarker)
                {
                    if (IsPromptSymbol(symbol))
                    {
                        PromptToken symbolToken = new PromptToken(this, symbol, uppercaseControl);
                        Tokens.Add(symbolToken);

                        addedSymbol = false;
                    }
                    else if (IsControlSymbol(symbol))
                    {
                        switch (symbol)
                        {
                            case "<": uppercaseControl = false; break;
                            case ">": uppercaseControl = true; break;
                            default: uppercaseControl = null; break;
                        }

                        addedSymbol = false;
                    }
                    else if (IsCustomPromptMarker(symbol) && symbolIdx == maskSymbols.Count - 2)
                    {
                        PromptPresenter = maskSymbols[symbolIdx + 1];
                        break;
                    }
                }

                if (addedSymbol)
                {
                    if (!isLiteralMarker && symbol == "\\")
                    {
                        isLiteralMarker = true;
                    }
                    else
                    {
                        // Escaped literals keep their exact text; others may be replaced by a
                        // culture value that can span several symbols, each becoming its own
                        // literal token.
                        string literal = isLiteralMarker ? 
                            symbol : TranslateContextDependentLiteral(symbol);
                        IList<string> literalArr = CompositeTextUtils.ConvertToSymbolList(literal);
                        for (int symbolPartIdx = 0; symbolPartIdx < literalArr.Count; symbolPartIdx++)
                        {
                            LiteralToken symbolToken = new LiteralToken(this, literalArr[symbolPartIdx]);
                            Tokens.Add(symbolToken);
                        }
                        isLiteralMarker = false;
                    }
                }
            }

            if (tryToKeepContent)
            {
                int errorPos;
                // Saved values are reapplied as an insertion at offset 0, so values that no longer
                // fit the new mask are dropped or shifted by the normal rules.
                ProcessTextChange(0, null, textBackup, 0, false, out errorPos);
            }
        }

        /// <summary>
        /// Tries to process a text change at a certain rendering cursor position.
        /// </summary>
        /// <param name="offset">The offset the change starts at.</param>
        /// <param name="replacedSymbols">The symbols to be replaced starting at offset.</param>
        /// <param name="addedSymbols">The symbols to be added at offset (after deleting replaced symbols).</param>
        /// <param name="deletedSymbolsCount">The number of symbols to delete from the end of new string (still possible 
        /// that prompt presenters was inserted there and are not calculated as symbols).</param>
        /// <param name="emulateReplace">True to replace symbols instead of inserting/deleting them.</param>
        /// <param name="cursorPosition">The cursor position after the changed was failed,
        /// -1 returned if succeeded.</param>
        /// <returns>True if the change is applied, false otherwise.</returns>
        public bool ProcessTextChange(int offset, IList<string> replacedSymbols, 
            IList<string> addedSymbols, int deletedSymbolsCount, bool emulateReplace, out int cursorPosition)
        {
            cursorPosition = -1;

            int addedSymbolsCount = addedSymbols != null ? addedSymbols.Count : 0;
            int replacedSymbolsCount = replacedSymbols != null ? replacedSymbols.Count : 0;

            int tokenCount = Tokens.Count;
            bool failedApply = false;

            // Try to apply changes with auto-skip and auto-shifts

            IList<string> symbols = new List<string>(replacedSymbolsCount + addedSymbolsCount);
            if (replacedSymbolsCount > 0)
            {
                ((List<string>)symbols).AddRange(replacedSymbols);
            }

            if (addedSymbolsCount > 0)
            {
                ((List<string>)symbols).AddRange(addedSymbols);
            }            

            int symbolsCount = symbols.Count;

            bool updateMode = emulateReplace;

            // All token edits go to proposed values; the finally block either commits them
            // together or cancels them, so a failed change leaves the mask untouched.
            BeginEdit();

            try
            {
                int symbolIdx = 0;
                int tokenIdx = offset;

                // Positions covered by the replacement plus the trailing deletion; tokens reached
                // beyond this count are treated as new input instead of overwrite.
                int charsToApply = replacedSymbolsCount + deletedSymbolsCount;

                bool hasTokenChanges = false;

                // We shift only forward, so or we need to overwrite something,
                // or we can just add symbols
                bool? noOverwrite = replacedSymbolsCount <= 0 && !updateMode ? true : (bool?)null;

                if (symbolsCount > 0)
                {
                    while (symbolIdx < symbols.Count && !failedApply && tokenIdx < tokenCount)
                    {
                        string symbol = symbols[symbolIdx];
                        MaskToken token = Tokens[tokenIdx];

                        int actualMatchIdx;
                        SymbolMatchResult matchResult =
                            CanApplySymbolToTokenWithSkip(symbol, tokenIdx, out actualMatchIdx);
                        switch (matchResult)
                        {
                            // A symbol not matching a literal moves past that literal; the same
                            // symbol is retried at the next token.
                            case SymbolMatchResult.InvalidLiteral:
                                // Invalid literal. Go to the next index (related to skip logic).
                                tokenIdx++;
                                break;
                            // The offending symbol is dropped and the position stays at the
                            // prompt, so the next symbol gets a chance there.
                            case SymbolMatchResult.InvalidPrompt:
                                //  Invalid prompt, we cannot skip further. Stop on error.
                                tokenIdx = actualMatchIdx;
                                symbolIdx++;
                                break;
                            case SymbolMatchResult.MatchedPrompt:
                                if (noOverwrite == null)
                                {
                                    // When we try to overwrite the position while the current
                                    // symbol is shifted to right, we either need to overwrite 
                                    // the existing symbol, or it is blank so we should shift

                                    // When we try to overwrite empty symbols, no problem

                                    if (actualMatchIdx != tokenIdx)
                                    {
                                        // We had a skip, now we need to try to reset the token
                                        tokenIdx = actualMatchIdx;
                                    }
                                    else
                                    {
                                        PromptToken promptToken = (PromptToken)token;
                                        promptToken.Value = symbol;
                                        hasTokenChanges = true;

                                        tokenIdx++;
                                        symbolIdx++;
                                    }
                                }
                                else
                                {
                                    // Empty or not current character suppose that we need to shift
                                    // non-empty characters left to mimic insertion

                                    PromptToken promptToken = (PromptToken)Tokens[actualMatchIdx];
                                    // Only the first insertion onto a filled prompt shifts; later
                                    // symbols land in the room that shift made.
                                    if (!promptToken.IsEmpty && noOverwrite.Value)
                                    {
                                        // There something to shift
                                        noOverwrite = false;

                                        // Only as many remaining symbols as there are empty
                                        // prompts to the right are kept, since each shifted value
                                        // needs a free slot.
                                        int emptyPromptCount = CalcTrailingBlankTokens(actualMatchIdx + 1);
                                        symbols = GetApplicableSymbolList(symbols, symbolIdx, actualMatchIdx, emptyPromptCount);
                                        symbolIdx = 0;

                                        // No empty prompt to the right means nothing can be
                                        // shifted, so the whole change fails.
                                        failedApply = (emptyPromptCount == 0 || 
                                            !ShiftSymbols(actualMatchIdx, symbols.Count));
                                    }

                                    promptToken.Value = symbol;
                                    hasTokenChanges = true;

                                    symbolIdx++;
                                    tokenIdx = actualMatchIdx + 1;
                                }
                                break;
                            case SymbolMatchResult.MatchedLiteral:
                                symbolIdx++;
                                tokenIdx++;
                                break;
                        }

                        // Once the replaced and deleted span is consumed, remaining symbols switch
                        // to insertion instead of overwriting later content.
                        if (!updateMode && tokenIdx - offset >= charsToApply)   // Some deleted. Shouldn't shift left if not replace
                        {
                            if (noOverwrite == null)
                            {
                                noOverwrite = true;
                            }
                        }
                    }
                }

                if (!failedApply)
                {
                    // The cursor is measured in characters, not tokens, because literal output can
                    // be several characters long.
                    cursorPosition = GetTextLength(tokenIdx);

                    int deletedLen = charsToApply - (tokenIdx - offset);

                    // A pure deletion has no replaced symbols but still counts as a change, so it
                    // is not rejected below.
                    hasTokenChanges |= replacedSymbolsCount == 0;

                    if (deletedLen > 0)            // If something left, but should be deleted
                    {
                        if (hasTokenChanges)     // Shift only if something has been changed
                        {
                            // So we reach here only if something was deleted, so offset is changed
                            // Try to shift symbols left between offset and offset+deletedLen
                            //                                  /        \                 \
                            //                         largest shift           additional to it
                            int loopEnd = Math.Min(tokenIdx + deletedLen, tokenCount);
                            // In replace mode deleted prompts are blanked in place so later
                            // content keeps its position.
                            if (emulateReplace)
                            {
                                for (int i = tokenIdx; i < loopEnd; i++)
                                {
                                    if (!Tokens[i].IsLiteral)
                                    {
                                        ((PromptToken)Tokens[i]).ClearValue();
                                    }
                                }
                            }
                            else
                            {
                                // Count how many literal symbols we are deleting
                                for (int i = tokenIdx; i < loopEnd; i++)
                                {
                                    if (Tokens[i].IsLiteral)
                                    {
                                        deletedLen--;
                                    }
                                }
                                failedApply = !ShiftSymbols(tokenIdx, -deletedLen);    // Left shift
                            }
                        }
                    }
                }

                // A change that wrote nothing is reported as failed and rolled back.
                failedApply |= !hasTokenChanges;
            }
            finally
            {
                if (failedApply)
                {
                    cursorPosition = -1;
                    CancelEdit();
                }
                else
                {
                    EndEdit();
                }
            }

            return !failedApply;
        }

        /// <summary>
        /// Returns currently defined text symbols (rendering symbols).
        /// </summary>
        /// <returns>The text symbol string array.</returns>
        public IList<string> GetTextSymbols()
        {
            return GetTextSymbols(MaskFormat.IncludePromptAndLiterals, false);
        }

        /// <summary>
        /// Returns currently defined text symbols (rendering symbols).
        /// </summary>
        /// <param name="maskFormat">The mask format.</param>
        /// <returns>The text symbol string array.</returns>
        public IList<string> GetTextSymbols(MaskFormat maskFormat)
        {
            return GetTextSymbols(maskFormat, false);
        }

        /// <summary>
        /// Returns currently defined text symbols (rendering symbols).
        /// </summary>
        /// <param name="maskFormat">The mask format.</param>
        /// <param name="promptsAsSpaces">Substitutes empty prompts with spaces.</param>
        /// <returns>The text symbol string array.</returns>
        public IList<string> GetTextSymbols(MaskFormat maskFormat, bool promptsAsSpaces)
        {
            bool includePrompts = 
                maskFormat == MaskFormat.ExcludeLiterals || 
                maskFormat == MaskFormat.IncludePromptAndLiterals;
            bool includeLiterals =
                maskFormat == MaskFormat.IncludeLiterals ||
                maskFormat == MaskFormat.IncludePromptAndLiterals;

            IList<string> textSymbols = new List<string>(Tokens.Count);

            for (int symbolIdx = 0; symbolIdx < Tokens.Count; symbolIdx++)
            {
                MaskToken token = Tokens[symbolIdx];
                bool includeToken;
                bool isEmptyPrompt = false;

                if (!token.IsLiteral)
                {
                    PromptToken promptToken = (PromptToken)token;
                    isEmptyPrompt = promptToken.IsEmpty;
                    includeToken = !isEmptyPrompt || includePrompts;
                }
                else
                    includeToken = includeLiterals;

                if (includeToken)
                {
                    textSymbols.Add(isEmptyPrompt && promptsAsSpaces ? 
                        " " : token.OutputSymbol);
                }
            }

            return textSymbols;
        }

        /// <summary>
        /// Returns true if value is valid.
        /// </summary>
        /// <returns>True if value is valid.</returns>
        public bool GetIsValid()
        {
            for (int i = 0; i < Tokens.Count; i++)
            {
                PromptToken t = Tokens[i] as PromptToken;

                // Only required prompt symbols left empty make the value invalid; empty optional
                // prompts and literals never do.
                if (t != null && t.IsEmpty && IsRequiredPromptSymbol(t.OriginalSymbol))
                {
                    return false;
                }
            }
            return true;
        }

        internal Func<string, bool> GetMatchPromptDelegate(string promptSymbol)
        {
            return this._symbolToMatchDelegateMap[promptSymbol].MatchDelegate;
        }

        private void BeginEdit()
        {
            foreach (var token in Tokens)
            {
                token.BeginEdit();
            }
        }

        private void EndEdit()
        {
            foreach (var token in Tokens)
            {
                token.EndEdit();
            }
        }

        private void CancelEdit()
        {
            foreach (var token in Tokens)
            {
                token.CancelEdit();
            }
        }

        /// <summary>
        /// Reset symbols match any prompt, so a prompt can always be cleared through this check.
        /// </summary>
        private SymbolMatchResult CanApplySymbolToToken(string symbol, MaskToken token)
        {
            if (token.MatchSymbol(symbol))
                return token.IsLiteral ?
                    SymbolMatchResult.MatchedLiteral :
                    SymbolMatchResult.MatchedPrompt;
            else
                return token.IsLiteral ?
                    SymbolMatchResult.InvalidLiteral :
                    SymbolMatchResult.InvalidPrompt;
        }

        /// <summary>
        /// Shifts symbols to the left or to the right to make a room for a new symbol at offset.
        /// After shift the symbol at the <paramref name="offset"/> may be overwriten with new symbol.
        /// </summary>
        /// <param name="offset">The offset in chars symbols are shifted from.</param>
        /// <param name="shift">The shift length. Negative value indicates left shift.</param>
        /// <returns>True if succeeded.</returns>
        private bool ShiftSymbols(int offset, int shift)
        {
            // A positive shift moves prompt values right to open room at offset; a negative one
            // pulls later values left over the offset.
            if (shift == 0)
                return true;

            if (shift > 0)
            {
                int maxPromptIdx = Tokens.Count - 1;
                int shiftEmptyIdx = maxPromptIdx + 1;

                // The loop walks shift + 1 prompts from the end: every one but the last must be
                // empty and at or past offset to receive a shifted value.
                for (int shiftCounter = 0; shiftCounter <= shift; shiftCounter++)
                {
                    shiftEmptyIdx = FindNextPrompt(shiftEmptyIdx, false);
                    if (shiftEmptyIdx < 0)
                        return false;

                    if (shiftCounter == 0)
                        maxPromptIdx = shiftEmptyIdx;

                    PromptToken shiftEmptyToken = (PromptToken)Tokens[shiftEmptyIdx];

                    if (shiftCounter != shift)
                    {
                        // Each symbol shifted must retain an available position 
                        // to shift further
                        if (!shiftEmptyToken.IsEmpty || 
                            shiftEmptyIdx < offset) // Not empty and cannot be overwritten
                            return false;
                    }
                }

                int firstCharIdx = shiftEmptyIdx;
                int lastCharIdx = maxPromptIdx;
                // Values are copied from the lower prompt to the higher one going right to left,
                // so nothing is overwritten before it is moved; a value the target prompt rejects
                // fails the shift.
                while (firstCharIdx >= offset)
                {
                    PromptToken firstCharToken = (PromptToken)Tokens[lastCharIdx];
                    PromptToken lastCharToken = (PromptToken)Tokens[firstCharIdx];

                    if (lastCharToken.IsEmpty)
                    {
                        firstCharToken.ClearValue();
                    }
                    else
                    {
                        string symbol = lastCharToken.Value;
                        if (CanApplySymbolToToken(symbol, firstCharToken) == SymbolMatchResult.MatchedPrompt)
                            firstCharToken.Value = symbol;
                        else
                            return false;
                    }

                    firstCharIdx = FindNextPrompt(firstCharIdx, false);
                    lastCharIdx = FindNextPrompt(lastCharIdx, false);
                }
            }
            else
            {
                // Shift to the left by shift cnt

                shift = -shift;
                int firstCharIdx = offset;
                int updateIdx = firstCharIdx - 1;
                for (int shiftCounter = 0; shiftCounter < shift; shiftCounter++)
                {
                    // firstCharIdx becomes the first prompt at or after offset, and updateIdx ends
                    // on the prompt just past the deleted ones.
                    updateIdx = FindNextPrompt(updateIdx, true);
                    if (updateIdx < 0)
                        return false;
                    if (shiftCounter == 0)
                        firstCharIdx = updateIdx;
                }
                updateIdx = FindNextPrompt(updateIdx, true);

                int lastCharIdx = updateIdx;
                // Every prompt from firstCharIdx onward takes the value of the prompt shift
                // positions further right; prompts with no source left are cleared.
                for (int i = firstCharIdx; i >= 0; i = FindNextPrompt(i, true))
                {
                    PromptToken firstCharToken = (PromptToken)Tokens[i];
                    if (lastCharIdx >= 0)
                    {
                        PromptToken lastCharToken = (PromptToken)Tokens[lastCharIdx];
                        if (lastCharToken.IsEmpty)
                        {
                            firstCharToken.ClearValue();
                        }
                        else
                        {
                            string symbol = lastCharToken.Value;
                            if (CanApplySymbolToToken(symbol, firstCharToken) == SymbolMatchResult.MatchedPrompt)
                                firstCharToken.Value = symbol;
                            else
                                return false;
                        }

                        lastCharIdx = FindNextPrompt(lastCharIdx, true);
                    }
                    else
                    {
                        firstCharToken.ClearValue();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Searches forward (right to left if <paramref name="toTheRight"/> is false) 
        /// for a next token containing prompt.
        /// </summary>
        /// <param name="offset">The offset to search rightwards from.</param>
        /// <param name="toTheRight">False for search to the right instead of the left.</param>
        /// <returns></returns>
        private int FindNextPrompt(int offset, bool toTheRight)
        {
            int tokenCount = Tokens.Count;

            // The offset is clamped to one past either end so a search can start at the edges
            // without going out of range.
            if (offset < -1)
                offset = -1;
            else if (offset > tokenCount)
                offset = tokenCount;

            int deltaIdx;
            int idxMax;
            int startIdx;

            if (toTheRight)
            {
                deltaIdx = 1;
                startIdx = offset + 1;
                idxMax = tokenCount;
            }
            else
            {
                deltaIdx = -1;
                startIdx = offset - 1;
                idxMax = -1;
            }

            for (int idx = startIdx; idx != idxMax; idx += deltaIdx)
            {
                if (!Tokens[idx].IsLiteral)
                {
                    return idx;
                }
            }
            return -1;
        }

        private SymbolMatchResult CanApplySymbolToTokenWithSkip(string symbol, int tokenIdx, out int actualTokenIdx)
        {
            MaskToken token = Tokens[tokenIdx];
            SymbolMatchResult result = CanApplySymbolToToken(symbol, token);
            actualTokenIdx = tokenIdx;

            if (result == SymbolMatchResult.InvalidLiteral)
            {
                // Only one literal run is skipped: the symbol is tried on the next prompt, not on
                // later literals.
                int nextPromptIdx = FindNextPrompt(tokenIdx, true);
                if (nextPromptIdx >= 0)
                {
                    result = CanApplySymbolToToken(symbol, Tokens[nextPromptIdx]);
                    actualTokenIdx = nextPromptIdx;
                }
            }

            return result;
        }

        private IList<string> GetApplicableSymbolList(IList<string> symbols, int symbolIdx, int tokenIdx, int promptCount)
        {
            List<string> match = new List<string>(symbols.Count);

            // A symbol that matches nowhere is dropped but the token position stays, so the next
            // symbol is tried at the same place.
            for (int i = symbolIdx, j = tokenIdx;
                 i < symbols.Count && j < Tokens.Count && promptCount > 0;
                 i++)
            {
                string symbol = symbols[i];

                int actualTokenIdx;
                SymbolMatchResult matchResult = CanApplySymbolToTokenWithSkip(symbol, j, out actualTokenIdx);

                bool symbolMatched = true;
                switch (matchResult)
                {
                    case SymbolMatchResult.MatchedPrompt:
                        promptCount--;
                        break;
                    case SymbolMatchResult.MatchedLiteral:
                        break;
                    default:
                        symbolMatched = false;
                        break;
                }
                if (symbolMatched)
                {
                    match.Add(symbol);
                    j = actualTokenIdx + 1;
                }
            }

            return match;
        }

        private int CalcTrailingBlankTokens(int mostLeftIdx)
        {
            int cnt = 0;
            // All empty prompts from mostLeftIdx to the end are counted, even ones separated by
            // filled prompts.
            for (int i = Math.Max(mostLeftIdx, 0); i < Tokens.Count; i++)
            {
                PromptToken p = Tokens[i] as PromptToken;
                if (p != null && p.IsEmpty)
                    cnt++;
            }
            return cnt;
        }

        private int GetTextLength(int tokenCount)
        {
            int textLength = 0;
            for (int i = 0; i < tokenCount; i++)
            {
                textLength += Tokens[i].OutputSymbol.Length;
            }
            return textLength;
        }

        private void UpdateCulture()
        {
            if (IsEmpty)
                return;

            CultureInfo culture = this.Culture;
            
            List<PromptToken> promptBackup = new List<PromptToken>(Tokens.Count);
            for (int i = 0; i < Tokens.Count; i++)
            {
                PromptToken promptToken = Tokens[i] as PromptToken;
                if (promptToken != null)
                {
                    promptBackup.Add(promptToken);
                }
            }

            // A mask with only prompts has no culture-dependent text, so tokens and values stay as
            // they are.
            if (promptBackup.Count == Tokens.Count)
                // No literals, content shouldn't be changed on culture update
                return;

            UpdateMask(_maskSymbols, false);

            int symbolIdx;
            int j;

            // Prompt values go back by prompt order, not by index, because retranslated literals
            // can change the token count.
            for (symbolIdx = 0, j = 0;
                 symbolIdx < Tokens.Count && j < promptBackup.Count;
                 symbolIdx++)
            {
                PromptToken promptToken = Tokens[symbolIdx] as PromptToken;
                if (promptToken != null)
                {
                    PromptToken backupPromptToken = promptBackup[j];

                    if (!backupPromptToken.IsEmpty)
                        promptToken.Value = backupPromptToken.Value;
                    
                    j++;
                }
            }
        }

        private class PromptSymbolInfo
        {
            private readonly Func<string, bool> _matchDelegate;
            private readonly bool _isRequired;

            public PromptSymbolInfo(Func<string, bool> matchDelegate, bool isRequired)
            {
                this._matchDelegate = matchDelegate;
                this._isRequired = isRequired;
            }

            public Func<string, bool> MatchDelegate
            {
                get { return this._matchDelegate; }
            }
            public bool IsRequired
            {
                get { return this._isRequired; }
            }
        }

        private class PromptSymbolToMatchDelegateMap : Dictionary<string, PromptSymbolInfo>
        { }

        private class ContextDependentLiteralToActualSymbolDelegateMap : Dictionary<string, Func<string, TokenizedMask, string>>
        { }

        private readonly PromptSymbolToMatchDelegateMap _symbolToMatchDelegateMap =
            new PromptSymbolToMatchDelegateMap
            {
                { "0", new PromptSymbolInfo(s => char.IsDigit(s, 0), true) },
                { "9", new PromptSymbolInfo(s => char.IsDigit(s, 0), false) },
                { "#", new PromptSymbolInfo(s => char.IsDigit(s, 0) || s == "+" || s == "-", false) },
                { "L", new PromptSymbolInfo(s => char.IsLetter(s, 0), true) },
                { "?", new PromptSymbolInfo(s => char.IsLetter(s, 0), false) },
                { "A", new PromptSymbolInfo(s => char.IsLetterOrDigit(s, 0), true) },
                { "a", new PromptSymbolInfo(s => char.IsLetterOrDigit(s, 0), false) },
                { "&", new PromptSymbolInfo(s => true, true) },
                { "C", new PromptSymbolInfo(s => true, false) },
            };

        private readonly ContextDependentLiteralToActualSymbolDelegateMap _contextLiteralToValueDelegateMap =
            new ContextDependentLiteralToActualSymbolDelegateMap
            {
                { ".", delegate(string symbol, TokenizedMask ownerMask) { return ownerMask.Culture.NumberFormat.CurrencyDecimalSeparator; } },
                { ",", delegate(string symbol, TokenizedMask ownerMask) { return ownerMask.Culture.NumberFormat.CurrencyGroupSeparator; } },
                { ":", delegate(string symbol, TokenizedMask ownerMask) { return DateTime.Now.ToString("hh:m", ownerMask.Culture.DateTimeFormat)[2].ToString(); } },
                { "/", delegate(string symbol, TokenizedMask ownerMask) { return DateTime.Now.ToString("dd/MM", ownerMask.Culture.DateTimeFormat)[2].ToString(); } },
                { "$", delegate(string symbol, TokenizedMask ownerMask) { return ownerMask.Culture.NumberFormat.CurrencySymbol; } }
            };

        private readonly MaskTokenCollection _tokens = new MaskTokenCollection();

        private string _promptPresenter = DefaultPromptPresenter;

        private IList<string> _maskSymbols = new List<string>();

        /// <summary>
        /// Literal and prompt outcomes differ because only a failed literal may be skipped.
        /// </summary>
        private enum SymbolMatchResult
        {
            MatchedPrompt,
            MatchedLiteral,
            InvalidPrompt,
            InvalidLiteral
        }

        #endregion
    }
}

/*
 * Checks the masked-text engine through three helpers. Mask builds a fresh TokenizedMask for a
 * mask string and culture. Type inserts text at an offset through ProcessTextChange and returns
 * the accept flag and caret. Text joins the symbols back in a chosen MaskFormat. The results show
 * that 9 prompts may stay empty, while 0 prompts must be filled for GetIsValid to be true. The
 * date mask's "/" renders as the culture's separator.
 */
using System.Collections.Generic;
using System.Globalization;
using C1.Phone;
using Xunit;

namespace Phone.Tests
{
    /// <summary>
    /// The masked text box's mask engine: typed symbols fill the prompts, literals are skipped,
    /// required prompts decide validity and culture-dependent literals follow the culture.
    /// </summary>
    public class MaskTests
    {
        /// <summary>
        /// Every test builds its own mask here, so no typed state carries from one case to the
        /// next; ConvertToSymbolList splits the mask string into symbols before UpdateMask takes
        /// them.
        /// </summary>
        private static TokenizedMask Mask(string mask, string culture)
        {
            var m = new TokenizedMask { Culture = new CultureInfo(culture) };
            m.UpdateMask(CompositeTextUtils.ConvertToSymbolList(mask), false);
            return m;
        }

        /// <summary>
        /// Passes null as the second argument and 0 as the fourth. The bool result is whether the
        /// engine accepted the change, and caret gets its caret position: 14 after a full phone
        /// number, -1 when an insertion is refused.
        /// </summary>
        private static bool Type(TokenizedMask mask, int offset, string text, out int caret)
        {
            return mask.ProcessTextChange(offset, null, CompositeTextUtils.ConvertToSymbolList(text), 0, false, out caret);
        }

        /// <summary>
        /// IncludePromptAndLiterals renders literals and shows empty prompts as "_".
        /// ExcludePromptAndLiterals keeps only the characters held in prompts, for example
        /// "5551234567".
        /// </summary>
        private static string Text(TokenizedMask mask, MaskFormat format)
        {
            return string.Concat(mask.GetTextSymbols(format));
        }

        [Fact]
        public void APhoneNumberFillsThePromptsAroundTheLiterals()
        {
            var mask = Mask("(999) 000-0000", "en-US");
            int caret;
            // Ten digits fill the ten prompts in order, and the "(", ") " and "-" literals are
            // stepped over, so the caret ends at 14, the full length of "(555) 123-4567".
            Assert.True(Type(mask, 0, "5551234567", out caret));
            Assert.Equal(14, caret);
            Assert.Equal("(555) 123-4567", Text(mask, MaskFormat.IncludePromptAndLiterals));
            Assert.Equal("5551234567", Text(mask, MaskFormat.ExcludePromptAndLiterals));
            Assert.True(mask.GetIsValid());
        }

        [Fact]
        public void EmptyRequiredPromptsMakeTheValueInvalidAndOptionalOnesDoNot()
        {
            var mask = Mask("(999) 000-0000", "en-US");
            int error;
            // The three spaces leave the optional area-code prompts empty, and they render as "_".
            // 1234567 fills the seven required prompts, which is enough for the value to be valid.
            Assert.True(Type(mask, 0, "   1234567", out error));
            Assert.True(mask.GetIsValid());
            Assert.Equal("(___) 123-4567", Text(mask, MaskFormat.IncludePromptAndLiterals));

            var partial = Mask("(999) 000-0000", "en-US");
            // Six digits fill the area code and the first three required prompts, which leaves
            // four required prompts empty, so the value is invalid.
            Assert.True(Type(partial, 0, "555123", out error));
            Assert.False(partial.GetIsValid());
            Assert.Equal("(555) 123-____", Text(partial, MaskFormat.IncludePromptAndLiterals));
        }

        [Fact]
        public void LettersInDigitPromptsAreDroppedAndAFullMaskRefusesAnInsertion()
        {
            var mask = Mask("(999) 000-0000", "en-US");
            int caret;
            // The "x" does not fit a digit prompt and takes no position, so the second 5 lands in
            // the second prompt. The call still reports success.
            Assert.True(Type(mask, 0, "5x5", out caret));
            Assert.Equal("(55_) ___-____", Text(mask, MaskFormat.IncludePromptAndLiterals));

            var full = Mask("(999) 000-0000", "en-US");
            Assert.True(Type(full, 0, "5551234567", out caret));
            // no empty prompt is left to shift the digits into: nothing changes
            Assert.False(Type(full, 1, "9", out caret));
            Assert.Equal(-1, caret);
            Assert.Equal("(555) 123-4567", Text(full, MaskFormat.IncludePromptAndLiterals));
            // an insertion before empty prompts shifts the digits right
            var room = Mask("(999) 000-0000", "en-US");
            Assert.True(Type(room, 0, "555123", out caret));
            // Offset 1 is the first prompt, just after "(". The 9 goes there and 555123 moves one
            // prompt right across the literals, which gives "(955) 512-3" followed by three empty
            // prompts.
            Assert.True(Type(room, 1, "9", out caret));
            Assert.Equal("(955) 512-3___", Text(room, MaskFormat.IncludePromptAndLiterals));
        }

        [Fact]
        public void ADateMaskTakesTheCulturesSeparatorAndKeepsItsDigitsWhenTheCultureChanges()
        {
            var mask = Mask("00/00/0000", "de-DE");
            int error;
            // In de-DE the mask's "/" renders as the culture's date separator ".". The eight
            // digits fill all eight required prompts.
            Assert.True(Type(mask, 0, "24122026", out error));
            Assert.Equal("24.12.2026", Text(mask, MaskFormat.IncludePromptAndLiterals));
            Assert.True(mask.GetIsValid());

            // Setting Culture after typing only changes how the literals render: the separator
            // becomes "/" and the stored digits stay as they were.
            mask.Culture = new CultureInfo("en-US");
            Assert.Equal("24/12/2026", Text(mask, MaskFormat.IncludePromptAndLiterals));
            Assert.Equal("24122026", Text(mask, MaskFormat.ExcludePromptAndLiterals));
        }
    }
}

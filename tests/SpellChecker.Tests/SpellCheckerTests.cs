/*
 * Runs C1SpellChecker against an English dictionary read from Dictionaries/en-US.zip under the
 * test's base directory. LoadedChecker loads that zip synchronously into MainDictionary, so each
 * test gets its own checker. One test instead loads it with LoadAsync by a relative path and waits
 * for LoadCompleted. The tests check the words, offsets and duplicate flag that CheckText reports,
 * and CheckWord's handling of case, inflections, possessives and abbreviations. They also cover
 * suggestions, the user dictionary and ignore list, saving to isolated storage, ranged checks and
 * the state before any dictionary is loaded.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace FennoRa.SpellChecker.Tests
{
    public class SpellCheckerTests
    {
        // the English dictionary that the spell checker's build zips beside it
        static C1SpellChecker LoadedChecker()
        {
            var spell = new C1SpellChecker();
            using (var stream = File.OpenRead(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Dictionaries", "en-US.zip")))
                Assert.True(spell.MainDictionary.Load(stream));
            return spell;
        }

        [Fact]
        public void AMisspelledAndARepeatedWordAreFoundWithSuggestions()
        {
            // an application loads the dictionary by a URI relative to its own folder
            var spell = new C1SpellChecker();
            var loaded = new ManualResetEvent(false);
            // The handler is attached before LoadAsync starts, so a load that completes quickly
            // still signals the event.
            spell.MainDictionary.LoadCompleted += (s, e) => loaded.Set();
            spell.MainDictionary.LoadAsync("Dictionaries/en-US.zip");
            // WaitOne returns false after ten seconds, which fails the test instead of letting it
            // hang.
            Assert.True(loaded.WaitOne(10000));
            Assert.Equal(DictionaryState.Loaded, spell.MainDictionary.State);

            var errors = spell.CheckText("The quick brown fox jumpd over the the lazy dog.");

            Assert.Equal(new[] { "jumpd", "the" }, errors.Select(e => e.Text));
            // "The quick brown fox " is 20 characters, so "jumpd" starts at 20; counting on
            // through "jumpd over " puts the second "the" at 35. Only the repeated word has
            // Duplicate set.
            Assert.Equal(20, errors[0].Start);
            Assert.False(errors[0].Duplicate);
            Assert.Equal(35, errors[1].Start);
            Assert.True(errors[1].Duplicate);
            Assert.Contains("jumped", spell.GetSuggestions("jumpd"));
        }

        [Fact]
        public void OnlyTheMisspelledWordsOfAnOrdinaryParagraphAreFlagged()
        {
            var spell = LoadedChecker();

            // The paragraph mixes a possessive, a typographic apostrophe in "couldn’t",
            // punctuation and capitals, and only the two misspelled words are flagged.
            var errors = spell.CheckText(
                "The committee met on Tuesday to review the department's budget for next year. Despite the " +
                "bad weather, most members arrived early, and the chairman thanked everyone who couldn’t " +
                "attend for sending their notes. Each invoice was recieved and checked carefully before it " +
                "was approved; the treasurer explained why some expenses had risen, and we beleive the new " +
                "figures are correct.");

            Assert.Equal(new[] { "recieved", "beleive" }, errors.Select(e => e.Text));
        }

        [Fact]
        public void WordFormsProperNounsSuffixesAndAbbreviationsFollowTheDictionaryRules()
        {
            var spell = LoadedChecker();

            // the list holds the inflected forms, and no form it lacks
            Assert.True(spell.CheckWord("walking") && spell.CheckWord("Walked"));
            Assert.False(spell.CheckWord("walkly"));
            // a capitalized entry is a proper noun: not accepted in lower case
            Assert.True(spell.CheckWord("London"));
            Assert.False(spell.CheckWord("london"));
            // the possessive 's and typographic apostrophes are taken off before the second look-up
            Assert.True(spell.CheckWord("John's") && spell.CheckWord("John’s"));
            // a word is accepted with its period when a dictionary holds the abbreviation
            spell.UserDictionary.AddWord("incl.");
            // Once "incl." is in the user dictionary, the word followed by its period is accepted.
            // Without the period, "incl" is the one error.
            Assert.Empty(spell.CheckText("Prices incl. tax."));
            Assert.Single(spell.CheckText("Prices incl tax."));
        }

        [Fact]
        public void TheUserDictionaryAndIgnoreListAcceptWordsAndNumbersAreIgnored()
        {
            var spell = LoadedChecker();
            Assert.False(spell.CheckWord("Vellamo"));

            spell.UserDictionary.AddWord("Vellamo");
            spell.IgnoreList.Add("zork");

            // Neither 1999 nor B2B is reported. "Vellamo" passes through the user dictionary and
            // "zork" through the ignore list.
            Assert.Empty(spell.CheckText("Vellamo and zork in 1999 and B2B."));
            // Neither the lower-case form nor a plural is derived from the user entry "Vellamo",
            // so "vellamos" is flagged.
            Assert.Equal(new[] { "vellamos" }, spell.CheckText("vellamos").Select(e => e.Text));
        }

        [Fact]
        public void TheUserDictionaryIsSavedAndLoadedAgainFromIsolatedStorage()
        {
            var spell = new C1SpellChecker();
            spell.UserDictionary.AddWord("Kalevala");
            spell.UserDictionary.AddWord("zork");
            // The checker saves its user dictionary to isolated storage under a plain file name,
            // and a second checker with no main dictionary reads it back.
            spell.UserDictionary.SaveToIsolatedStorage("SpellChecker.Tests.dic");

            var again = new C1SpellChecker();
            Assert.True(again.UserDictionary.LoadFromIsolatedStorage("SpellChecker.Tests.dic"));
            // The entry "zork" also accepts "Zork". The entry "Kalevala" rejects "kalevala", which
            // matches the proper-noun rule of the main dictionary.
            Assert.True(again.CheckWord("Kalevala") && again.CheckWord("Zork"));
            Assert.False(again.CheckWord("kalevala"));
        }

        [Fact]
        public void ARangeOfTheTextIsCheckedToItsEnd()
        {
            var spell = LoadedChecker();

            // "wrnog" starts at 8, past the range's length
            var errors = spell.CheckText("one two wrnog", 8, 5);

            // Start 8 with length 5 covers characters 8 to 12, which is exactly "wrnog" at the end
            // of the 13-character text.
            Assert.Equal(new[] { "wrnog" }, errors.Select(e => e.Text));
        }

        [Fact]
        public void AWordWithItsApostropheOneLetterOffIsCorrectedBySwapping()
        {
            var spell = LoadedChecker();

            // "do'nt" differs from "don't" only by the order of the apostrophe and the "n", and
            // the suggestions include the swapped form.
            Assert.Contains("don't", spell.GetSuggestions("do'nt"));
        }

        [Fact]
        public void NoWordIsMisspelledUntilADictionaryIsLoaded()
        {
            var spell = new C1SpellChecker();
            // A new checker is not Enabled, and CheckText then reports no error at all instead of
            // flagging every word.
            Assert.False(spell.Enabled);
            Assert.Empty(spell.CheckText("xqzt wrds"));
        }
    }
}

/*
 * Tests WelcomeTextManager against the WelcomeBibleTexts.wt file in the application root. The
 * constructor copies the file's bytes, and Dispose writes them back, so changes from picking,
 * adding or overwriting texts never carry into the next test.
 */
using System;
using System.IO;
using System.Linq;
using Bible.Common;
using Component.WelcomeView.Data;
using Source.BibleData;
using Xunit;

namespace Bible.Tests
{
    /// <summary>
    /// WelcomeTextManager on the WelcomeBibleTexts.wt that 023 ships into the test run's
    /// application root; each test puts the file back as it was.
    /// </summary>
    public class WelcomeTests : IDisposable
    {
        private readonly string _file = Path.Combine(CommonFunctions.GetApplicationRootFolder(), "WelcomeBibleTexts.wt");
        private readonly byte[] _shipped;

        public WelcomeTests()
        {
            _shipped = File.ReadAllBytes(_file);
        }

        public void Dispose()
        {
            File.WriteAllBytes(_file, _shipped);
        }

        [Fact]
        public void PassagesComeLeastRecentlyUsedFirstAndCycle()
        {
            // Each call records the text as used, so thirteen calls in a row walk the stored
            // order.
            WelcomeText[] shown = Enumerable.Range(0, 13).Select(i => WelcomeTextManager.GetRandomWelcomeTextLocation()).ToArray();

            Assert.Equal("043003016-043003016", shown[0].TextRange.ToString());
            Assert.Equal("019023001-019023006", shown[1].TextRange.ToString());
            // The first twelve picks are all different and the thirteenth repeats the first, so
            // the manager cycles through twelve texts, least recently used first.
            Assert.Equal(12, shown.Take(12).Select(w => w.WelcomeTextId).Distinct().Count());
            Assert.Equal(shown[0].WelcomeTextId, shown[12].WelcomeTextId);
        }

        [Fact]
        public void AddedTextIsFoundByIdAndAddingAgainReplacesIt()
        {
            WelcomeText text = new WelcomeText { TextRange = new VerseRangeCollection("043014001-043014003;043014027-043014027") };
            WelcomeTextManager.AddWelcomeText(text);
            // AddWelcomeText gives a new text a non-empty id and writes it back into the same
            // object.
            Assert.NotEqual(Guid.Empty, text.WelcomeTextId);
            Assert.Equal("043014001-043014003;043014027-043014027", WelcomeTextManager.GetWelcomeText(text.WelcomeTextId).TextRange.ToString());

            text.TextRange = new VerseRangeCollection("033006008-033006008");
            // Adding the same object again keeps its id and replaces the stored range instead of
            // adding another text.
            WelcomeTextManager.AddWelcomeText(text);
            Assert.Equal("033006008-033006008", WelcomeTextManager.GetWelcomeText(text.WelcomeTextId).TextRange.ToString());
        }

        [Fact]
        public void FileThatIsNoDatabaseGivesNull()
        {
            // Overwrites the file with plain text; Dispose restores the original bytes afterwards.
            File.WriteAllText(_file, "not a database");

            // When the file cannot be opened as a database, both calls return null instead of
            // throwing.
            Assert.Null(WelcomeTextManager.GetRandomWelcomeTextLocation());
            Assert.Null(WelcomeTextManager.GetWelcomeText(Guid.NewGuid()));
        }
    }
}

/*
 * Drives the running game to check where station and customer words come from, how difficulty and
 * language change them, how typed input is matched and highlighted in each language, and how key
 * pop-ups, the caps-lock indicator and on-screen keys react to keys. The inherited helpers Type,
 * Wait, WaitUntil, Shows and Step send input and read what is on screen. Tests change shared
 * singletons such as the current language, difficulty and settings, so the order of steps inside
 * each test matters.
 */
using System.Linq;
using Core.Dish;
using Core.LevelManagement;
using Core.Words;
using Core.Words.Generator;
using Language;
using MB_Scripts;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.InputSystem;
using WordMatch;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class WordTests : GameTest
    {
        static GlobalRef Global => SingletonSO<GlobalRef>.I;
        /// <summary>
        /// Loads a generator asset by name from the Words resources folder and returns the
        /// generator it holds.
        /// </summary>
        static ITextGenerator Gen(string name) => Resources.Load<TextGenSO>("Words/" + name).generator;
        /// <summary>
        /// Averages the secondary text length over 300 draws, so a single long or short word barely
        /// moves the result.
        /// </summary>
        static double MeanLength(ITextGenerator g) => Enumerable.Range(0, 300).Average(_ => g.Generate().secondaryText.Length);

        [Fact]
        public void ALevelsWordsComeFromItsBanksLongerWhenHarder()
        {
            SingletonSO<SettingManager>.I.enableTutorial.Value = false;
            Assert.True(WaitUntil(() => Shows("start")));
            Type("start"); Wait(1); Type("play"); Wait(1); Type("<enter>"); Wait(1);
            // The two up-arrow presses pick the entry before "opening day" is typed, and the
            // difficulty it sets is checked as VeryHard after the skip.
            Type("<upArrow>"); Wait(0.2f); Type("<upArrow>"); Wait(0.2f); Type("opening day"); Wait(1); Type("<enter>");
            Assert.True(WaitUntil(() => Shows("skip")));
            Type("skip");
            Assert.Equal(LevelDifficulty.VeryHard, SingletonSO<GameBalance>.I.difficulty.Value);

            // The allowed bank joins the default word list with the secondary texts of the cached
            // food words, so a station word from either source passes.
            var bank = Resources.Load<WordBankSO>("Words/DefaultWordBank").Words.Concat(Resources.Load<WordBankLocSO>("Words/FoodWords").cachedWords.Select(w => w.secondaryText));
            // Pickers without a text generator carry no drawn word and are left out of every
            // check.
            var stations = Object.FindObjectsOfType<ItemPicker>().Where(p => p.itemNode.textGenerator != null).ToList();
            Assert.All(stations, s => Assert.Contains(s.wordObject.Word.secondaryText, bank));
            // However often the stations draw and customers come in, no two words (shown or still hidden) are the same or start one another.
            for (int i = 0; i < 10; i++)
            {
                // Setting each station's generator to itself is what makes the stations draw again
                // on each pass.
                stations.ForEach(s => s.wordObject.TextGenerator = s.wordObject.TextGenerator);
                DebugConsoleCommands.SpawnCustomer();
                // Inactive objects are included so hidden words are checked too, and empty texts
                // are dropped because an empty string starts every word.
                var words = Object.FindObjectsOfType<WordObject>(true).Select(w => w.Word).Where(w => w.secondaryText.Length > 0).ToList();
                // The comparison ignores case and skips a word compared with itself, so "tea"
                // beside "Teapot" fails just as two "tea" words do.
                Assert.DoesNotContain(words, a => words.Any(b => a != b && b.secondaryText.StartsWith(a.secondaryText, System.StringComparison.OrdinalIgnoreCase)));
            }
            Assert.Contains(Gen("Gen_Restaurant").Generate().secondaryText, bank);
            // With this level as the current level, customer words end in " please".
            RestaurantManager.I.currentLevel = Resources.Load<Level>("Levels/Level2_1");
            Assert.EndsWith(" please", Gen("Gen_Customer").Generate().secondaryText);

            var station = stations.First().wordObject.TextGenerator;
            double hard = MeanLength(station);
            // The same generator must lose more than one character of mean length at VeryEasy; a
            // hard mean of 7.4, for example, needs an easy mean below 6.4.
            SingletonSO<GameBalance>.I.SetDifficulty((int)LevelDifficulty.VeryEasy);
            Assert.True(hard > MeanLength(station) + 1, "very hard words are longer");

            // In French the stations and the customers take their words from the French bank.
            Global.currentLanguage = Global.frenchLanguage;
            var french = Resources.Load<WordBankLocSO>("Words/FoodWords").cachedWords.Select(w => w.secondaryText);
            // Twenty draws from each generator make it unlikely that a word from another bank
            // slips through by chance.
            Assert.All(Enumerable.Range(0, 20), _ => Assert.Contains(Gen("Gen_Station").Generate().secondaryText, french));
            Assert.All(Enumerable.Range(0, 20), _ => Assert.Contains(Gen("Gen_Customer").Generate().secondaryText, french));
        }

        [Fact]
        public void EachGeneratorKindFollowsItsRule()
        {
            // Three lowercase letters and then one digit, for example "abc7".
            Assert.Matches("^[a-z]{3}[0-9]$", Gen("Gen_Rat").Generate().primaryText);
            // A group of single characters leaves out each character it excludes.
            Assert.Matches("^a+$", string.Concat(Enumerable.Range(0, 5).Select(_ => Gen("Gen_Letters").Generate().primaryText)));

            var special = Gen("Gen_Special");
            // Generating returns the very object stored under the "special" cache key, and
            // ResetCache removes that key.
            Assert.Same(special.Generate(), CacheManager.I.GetCache("special"));
            ((ICacheable)special).ResetCache();
            Assert.False(CacheManager.I.IsCached("special"));

            Global.currentLanguage = Global.japaneseLanguage;
            var customer = Gen("Gen_Customer");
            var japanese = customer.Generate();
            // The Japanese customer word is typed as lowercase letters and hyphens, and it must
            // match its own secondary text when true is passed.
            Assert.Matches("^[a-z-]+$", japanese.secondaryText);
            Assert.True(japanese.isMatch(japanese.secondaryText, true));
        }

        [Fact]
        public void RomajiTypedOnAJapaneseWordIsHighlighted()
        {
            Assert.True(WaitUntil(() => Shows("start")));
            Type("start");
            Assert.True(WaitUntil(() => Shows("play")));
            Global.currentLanguage = Global.japaneseLanguage;
            Assert.True(WaitUntil(() => Shows("プレイ")));
            // Single fails if no word, or more than one word, shows this text.
            var play = Object.FindObjectsOfType<WordObject>().Single(w => w.Word.primaryText == "プレイ");
            var highlight = play.GetComponent<WordObjectHighlighter>();

            // The partial input keeps the word Matched, the typed romaji is wrapped in the
            // highlight colour and the matching kana is highlighted in the displayed text.
            Type("pu");
            Assert.Equal(WordObject.WordObjectState.Matched, play.State);
            Assert.Equal("purei", highlight.textObject.GetParsedText());
            Assert.StartsWith(WordObjectHighlighter.WrapColor("pu", Global.highlightColor), highlight.textObject.text);
            Assert.StartsWith(WordObjectHighlighter.WrapColor("プ", Global.highlightColor), highlight.displayTextObject.text);
            // A wrong key makes the word Unmatched, and the text then starts with "p" in the error
            // colour followed by the rest of "urei" uncoloured.
            Type("x");
            Assert.Equal(WordObject.WordObjectState.Unmatched, play.State);
            Assert.StartsWith(WordObjectHighlighter.WrapColor("p", Global.errorColor) + "urei", highlight.textObject.text);
            // Typing the whole reading completes the word, and the Japanese text leaving the
            // screen confirms it.
            Type("purei");
            Assert.True(WaitUntil(() => !Shows("プレイ")));
        }

        [Theory]
        [InlineData("Japanese", "言語/げん,ご", "gengo", MatchResultStatus.Exact)]
        [InlineData("French", "À propos", "a propos", MatchResultStatus.Exact)]
        [InlineData("French", "thé", "thés", MatchResultStatus.Excess)]
        [InlineData("Chinese", "开始/kai,shi", "kai shi", MatchResultStatus.Exact)]
        [InlineData("Chinese", "开始/kai,shi", "kaishi", MatchResultStatus.Nope)]
        [InlineData("Korean", "시작", "시작", MatchResultStatus.Exact)]
        public void EachLanguagesWordIsTypedInItsOwnWay(string language, string slashed, string typed, MatchResultStatus status)
        {
            // Text after the slash gives the reading, with commas between its parts; the Chinese
            // cases show those parts must be typed apart, since "kai shi" is Exact and "kaishi" is
            // Nope, and the French cases show accents need not be typed and an extra letter gives
            // Excess.
            var word = WordMatchUtil.FromSlashedToWordMatch(slashed).PreProcessWordMatch(Resources.Load<LanguageSO>("Languages/" + language));
            Assert.Equal(status, word.match(typed, false).status);
        }

        [Fact]
        public void TypedKeysPopUpAndCapsLockShowsItsIndicator()
        {
            Assert.True(WaitUntil(() => Shows("start")));
            SingletonSO<SettingManager>.I.enableKeypressIndicator.Value = true;
            Type("s");
            Assert.True(Shows("s"));
            // After the wait, the pop-up from the "s" key has gone.
            Wait(1.5f);
            Assert.Empty(Object.FindObjectsOfType<KeyDisplayPopUp>());
            Assert.False(Shows("Caps Lock is on"));
            Type("<capsLock>");
            Assert.True(WaitUntil(() => Shows("Caps Lock is on")));
            Type("<capsLock>");
            Assert.True(WaitUntil(() => !Shows("Caps Lock is on")));

            // (The s above began the title's start.) Typed on then off in the settings, the word's last key still reaches the spawner, whose pop-up fails: logged, and the game goes on.
            SingletonSO<SettingManager>.I.enableKeypressIndicator.Value = false;
            Type("tart"); Wait(1); Type("settings"); Wait(1); Type("key display"); Wait(1); Type("key display");
            // Exactly one exception is logged and it names KeyDisplayPopUp; clearing it keeps
            // later checks from seeing it.
            Assert.Contains("KeyDisplayPopUp", Assert.Single(Thrown));
            Thrown.Clear();
            Wait(1.5f);
            Type("s");
            Assert.Empty(Object.FindObjectsOfType<KeyDisplayPopUp>());
            // The indicator gone with its scene is left alone by a later caps-lock change.
            var indicator = Object.FindObjectOfType<MB_Scripts.UI.CapslockIndicatorUI>(true);
            // The reference is taken before the scene loads, so it still points to the indicator
            // from the old scene.
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            Type("<capsLock>");
            Assert.True(WaitUntil(() => Shows("Caps Lock is on")));
            Assert.False(indicator.gameObject.activeSelf);
            // The second press turns caps lock off again.
            Type("<capsLock>");
        }

        [Fact]
        public void OnScreenKeysTakeTheNumpadTwinAndRelabelOnALayoutChange()
        {
            // The key listens for Digit1 and counts each press it receives.
            var key = new GameObject("trash 1", typeof(BoolController)).AddComponent<ButtonKeyObject>();
            key.keyCode = Key.Digit1;
            int pressed = 0;
            key.OnKeyPressed.AddListener(() => pressed++);
            // The numpad 1 key counts as Digit1, so it adds one press.
            Type("<numpad1>");
            key.SetReceiveInput(false);
            // With input switched off this press is ignored, which leaves the count at one.
            Type("<digit1>");
            Assert.Equal(1, pressed);

            Type("start");
            Assert.True(WaitUntil(() => Shows("esc")));
            // The escape key's label is changed in the shared key library, and the layout change
            // with one Step is what makes the on-screen key show the new text.
            SingletonSO<KeyDisplayLibrary>.I.dict[Key.Escape].text = "échap";
            Keyboard.current.keyboardLayout = "AZERTY";
            Step();
            Assert.True(Shows("échap"));
        }
    }
}

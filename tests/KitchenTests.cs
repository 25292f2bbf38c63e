using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Core.Dish;
using Core.LevelManagement;
using Core.MiniGame;
using Core.Words;
using Host;
using RS.Util;
using Steamworks;
using UnityEngine;
using Xunit;
using Image = UnityEngine.UI.Image;

namespace Tests
{
    /// The kitchen: cooking at the stations, customers, the dish steps' minigames and rats.
    public class KitchenTests : GameTest
    {
        static GlobalRef Global => SingletonSO<GlobalRef>.I;

        /// Opens a level as its book does (progression, then PlayLevel), tutorials off, past the upgrade shop and the story.
        static void OpenKitchen(string level)
        {
            SingletonSO<SettingManager>.I.enableTutorial.Value = false;
            Global.CurrentLevel = Resources.Load<Level>("Levels/" + level);
            Global.SetLevelProgressionFromCurrentLevel();
            Global.PlayLevel(Global.CurrentLevel);
            Assert.True(WaitUntil(() => Shows("skip") || Shows("continue")));
            if (!Shows("skip")) { Type("continue"); Assert.True(WaitUntil(() => Shows("skip"))); }
            Type("skip");
            Assert.True(WaitUntil(() => RestaurantManager.I.defaultUpdater.isPlaying));
        }

        static ItemPicker Station(string node) => Object.FindObjectsOfType<ItemPicker>().First(p => p.itemNode.name == node);
        static List<string> TrayDishes => Tray.I.slots.Where(s => !s.isPreview).Select(s => s.item.name).ToList();
        static T Found<T>(System.Func<T> find, float seconds = 30) where T : Object
        {
            T found = null;
            Assert.True(WaitUntil(() => (found = find()) != null, seconds));
            return found;
        }
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        static void Pick(string node) => TypeWord(Station(node).wordObject);

        /// Cooks a dish of the first level: fries (potato, fryer) or a burger (meat onto the grill, bun, grilled patty).
        static void Cook(string dish)
        {
            var cooker = dish == "Fries" ? "Fryer" : "Grill";
            Pick(dish == "Fries" ? "Potato" : "Meat");
            if (dish == "Burger") Pick("Bun");
            Assert.True(WaitUntil(() => Station(cooker).processed));
            int before = TrayDishes.Count(d => d == dish);
            Pick(cooker);
            Assert.True(WaitUntil(() => TrayDishes.Count(d => d == dish) > before));
        }

        [Fact]
        public void StationWordsCookOntoTheTrayItemsBurnWhenLeftAndADigitKeyTrashesADish()
        {
            OpenKitchen("Level1_1");
            int burned = 0;
            var binding = new EventBinding<DishBurnedEvent>(() => burned++);
            EventBus<DishBurnedEvent>.Register(binding);
            var (meat, grill) = (Station("Meat"), Station("Grill"));
            Pick("Meat");
            // Without a bun the patty has nowhere to go: its word takes no input, and it burns.
            Assert.True(WaitUntil(() => grill.processed) && !grill.wordObject.receiveInputController.value);
            Assert.True(WaitUntil(() => grill.itemIndex == -1) && burned == 1);
            EventBus<DishBurnedEvent>.Deregister(binding);
            // F2 calls the chef off while the freezer prepares its second unit: the unit reserved for it is given back.
            Global.HasDebugConsole.Value = true;
            Pick("Freezer");
            Assert.True(WaitUntil(() => meat.currentStack == 2));
            Type("<f2>");
            Assert.True(!Station("Freezer").isPreparing && meat.currentStackPreview == 2);
            Pick("Freezer");
            Assert.True(WaitUntil(() => meat.currentStack == meat.stackSize && !Station("Freezer").wordObject.receiveInputController.value));
            Cook("Burger");
            Assert.Equal(("Burger", meat.stackSize - 1), (string.Join(",", TrayDishes), meat.currentStack));
            // A bun typed as the burger lands starts the next one while the recipe visual shrinks away: it shows again.
            Pick("Bun");
            Wait(3);
            Assert.True(Chef.I.recipeVisualizer.gameObject.activeSelf);
            Type("<digit1>");
            Assert.True(WaitUntil(() => Tray.I.IsEmpty));
        }

        [Fact]
        public void ACustomerIsServedFromTheTrayByItsWordAndPaysAtTheCashRegister()
        {
            OpenKitchen("Level1_1");
            var order = Found(() => Object.FindObjectsOfType<DishRequester>().FirstOrDefault(r => r.requestedDishes.Count > 0));
            var group = order.GetComponentInParent<CustomerGroup>();
            var dishes = order.requestedDishes.ToList();
            foreach (var dish in dishes) Cook(dish.name);
            TypeWord(group.wordObject);
            Assert.True(WaitUntil(() => group.WantToPay));
            Assert.Equal((1, 0), (Global.totalCustomerServed.Value, Global.totalSales.Value));
            Type("cash");
            Assert.True(WaitUntil(() => !group));
            Assert.True(Global.totalSales.Value >= dishes.Sum(d => d.price));
        }

        [Fact]
        public void ALevelsOwnWaveSendsItsCustomersFromItsStartTime()
        {
            OpenKitchen("Level1_2"); // its own wave sends a group at 5 s and its last one 30 s later
            var seen = new HashSet<CustomerGroup>();
            var came = new List<float>();
            WaitUntil(() => { came.AddRange(Object.FindObjectsOfType<CustomerGroup>().Where(seen.Add).Select(_ => Global.timeElapsed.Value)); return Global.timeElapsed.Value > 40; }, 120);
            Assert.Contains(came, t => Mathf.Abs(t - 35) < 0.5f);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AWaveRatStealsATrayDishOrMoneyAndGivesItBackWhenItsWordShootsIt(bool dish)
        {
            OpenKitchen("Level2_1");
            if (dish)
            {
                Pick("Masa");
                Assert.True(WaitUntil(() => CookingManager.I.activeMiniGame));
                Play(CookingManager.I.activeMiniGame);
                Assert.True(WaitUntil(() => TrayDishes.Contains("Tamale")));
            }
            else Global.totalSales.Value = 25;
            int killed = Global.ratKilled.Value;
            var rat = Found(Object.FindObjectOfType<Rat>, 60);
            Assert.True(WaitUntil(() => dish ? Tray.I.IsEmpty : Global.totalSales.Value == 25 - SingletonSO<GameBalance>.I.mousePenalty));
            TypeWord(rat.wordObject);
            Assert.True(WaitUntil(() => !rat));
            Assert.Equal(killed + 1, Global.ratKilled.Value);
            Assert.True(WaitUntil(() => SteamUserStats.GetStat(nameof(SteamStats.RatKilled), out int steam) && steam == Global.ratKilled.Value)); // the Steam stat follows it
            Assert.True(dish ? TrayDishes.Contains("Tamale") : Global.totalSales.Value == 25);
        }

        [Theory]
        [InlineData("Level1_2 Corn Atole 1")]
        [InlineData("Level1_2 Tap Beer 0")]
        [InlineData("Level1_2 Batter Takoyaki 0")]
        [InlineData("Level1_3 Skewer BBQSkewer 0")]
        [InlineData("Level1_3 Rice Bibimbap 0")]
        [InlineData("Level1_3 Ham ClubSandwich 0")]
        [InlineData("Level1_3 RiceFlour Dango 0")]
        [InlineData("Level1_3 RiceBowl Donburi 0")]
        [InlineData("Level1_3 Tofu Jjigae 0")]
        [InlineData("Level2_1 Flour Martabak 0")]
        [InlineData("Level2_1 Pancake TerangBulan 1")]
        [InlineData("Level2_1 Masa Tamale 0")]
        [InlineData("Level2_1 Shrimp Tempura 0")]
        [InlineData("Level2_2 LotusPaste Mooncake 0")]
        [InlineData("Level2_2 Glutinous TangYuan 0")]
        [InlineData("Level2_2 Ice ShavedIce 0")]
        [InlineData("Level1_2 Batter Takoyaki -1")] // given up
        [InlineData("Level1_2 Tap Beer -2")] // out of time
        [InlineData("Level1_3 Rice Bibimbap -3")] // a topping past the order spoils it
        public void EachMiniGamePlayedInItsDishStepReportsItsOutputAndSendsItToTheTray(string row)
        {
            var (cells, output) = (row.Split(), int.Parse(row.Split()[3]));
            OpenKitchen(cells[0]);
            Global.HasDebugConsole.Value = true; // its shortcuts (F2 cancel, F3 win, F4 UI) work in every kitchen
            var stops = new List<int>();
            CookingManager.I.OnMiniGameStop.AddListener(stops.Add);
            Pick(cells[1]);
            Assert.True(WaitUntil(() => CookingManager.I.activeMiniGame));
            // The martabak's dough is a minigame whose output starts the next one.
            while (CookingManager.I.activeMiniGame is MiniGame game)
            {
                if (output >= 0 || output == -3) Play(game, output == -3);
                else if (output == -1) Type("<delete>");
                Assert.True(WaitUntil(() => !ReferenceEquals(CookingManager.I.activeMiniGame, game), 10), game.name);
            }
            Assert.Equal(System.Math.Max(output, -1), stops.Last());
            Assert.Equal(output >= 0, TrayDishes.Contains(cells[2]));
        }

        static readonly Dictionary<string, string> Screen = new();

        /// What the host has printed last for a name, as it prints after each frame.
        static string Printed(string name)
        {
            var output = TextPrinter.Output;
            TextPrinter.Output = line => Screen[line[..line.IndexOf(": ")]] = line[(line.IndexOf(": ") + 2)..];
            try { TextPrinter.PrintChanged(); } finally { TextPrinter.Output = output; }
            return Screen.GetValueOrDefault(name, "");
        }

        /// The middle and top of the place printed for a picture ("[Knife] 45-55%").
        static (float middle, float top) Place(string name)
        {
            var span = Regex.Match(Printed(name), @"(-?\d+)-(\d+)%$").Groups;
            float lo = float.Parse(span[1].Value), hi = float.Parse(span[2].Value);
            return ((lo + hi) / 2, hi);
        }

        /// Plays a minigame as a player reading its screen would, with its keys and words.
        static void Play(MiniGame game, bool spoil = false)
        {
            int State(string name) => game.GetComponentsInChildren<SpriteState>(true).First(s => s.name == name).State;
            string Shown(string name) => game.GetComponentsInChildren<Image>(true).First(i => i.name == name).sprite.name;
            void Keys(params string[] keys) { foreach (var key in keys) { Type(key); Wait(0.2f); } }
            string Times(int n, string keys) => string.Concat(Enumerable.Repeat(keys, n));
            Screen.Clear();
            Printed(""); // as it comes up, before its Start sets it up
            Step(2);
            switch (game)
            {
                case MiniGameAtole: Type("vanilla" + Times(8, "<leftArrow><rightArrow>")); break;
                case MiniGameTakoyaki: Type(Times(3, "<f5><f6><f7><f8>")); break;
                case MiniGameTamale: Type("<leftArrow><upArrow><rightArrow>"); break;
                case MiniGameIceShaver: Keys(Times(3, "<leftArrow> <rightArrow> ").Split(' ')); break;
                case MiniGameDoughMartabak: Keys("xxxxxxxx", "", "<leftArrow>", "<upArrow>", "<rightArrow>"); break; // kneaded by keys no word takes
                case MiniGameMartabak: Chop(game); break;
                case MiniGameTerangBulan: Type("cheese"); Chop(game); break;
                case MiniGameBibimbap: Type(string.Concat(Enumerable.Range(1, 4).Select(i => new[] { "egg", "carrot", "spinach", "sprout", "beef" }[State("wanted " + i)])) + (spoil ? "egg" : "") + "done"); break;
                case MiniGameCSD csd: Type(string.Concat(csd.recipesUI.text.Split('\n').Select(line => line.Split(". ")[1]))); break;
                case MiniGameBeer: // let go when the beer reaches the middle of the target band
                    Type("<space down>");
                    Assert.True(WaitUntil(() => Place("beer").top >= Place("target").middle, 8));
                    Type("<space up>");
                    break;
                case MiniGameBBQ bbq: // after two moves one way the middle still shows what enter puts down
                    var plates = Field<List<int>>(bbq, "_ingredientIndexes");
                    Keys("<enter>", "<rightArrow>", "<rightArrow>");
                    Assert.Equal(bbq.items[plates[Field<int>(bbq, "_ingredientIndex")]].sprite, Field<Dictionary<Image, int>>(bbq, "_displayOrder").Single(p => p.Value == 0).Key.sprite);
                    Keys(Times((plates.IndexOf(bbq.cleanPlateIndex) + plates.Count - 2) % plates.Count, "<rightArrow> ").Split(' '));
                    Keys("<enter>");
                    break;
                case MiniGameDango:
                    for (int i = 1, row = 1; i <= 3; i++)
                    {
                        int to = Enumerable.Range(0, 3).First(r => State("row " + (r + 1)) == State("wanted " + i));
                        for (; row != to; row += to > row ? 1 : -1) Keys(to > row ? "<downArrow>" : "<upArrow>");
                        Keys("<rightArrow>", i < 3 ? "<leftArrow>" : "");
                    }
                    break;
                case MiniGameDonburi: // the sauce lines to draw are named by their points (keys F5..F10), followed from an end
                    var lines = game.GetComponentsInChildren<SpriteStateTransition>(true).Where(l => l.State == 1).Select(l => l.name).ToList();
                    char at = lines.SelectMany(l => l).GroupBy(c => c).First(g => g.Count() == 1).Key;
                    string Point(char p) => $"<f{p - '0' + 4}>";
                    Keys(Point(at));
                    for (string line; (line = lines.FirstOrDefault(l => l.Contains(at))) != null; lines.Remove(line)) Keys(Point(at = line.Replace(at.ToString(), "")[0]));
                    break;
                case MiniGameTempura tempura:
                    foreach (Transform piece in tempura.orderTempurasParent) Type($"<digit{tempura.tempuraSprites.IndexOf(piece.GetComponentInChildren<Image>().sprite) + 1}>");
                    break;
                case MiniGameMoonCake:
                    var mold = Shown("moon cake").Replace("MoonCake", "Mold");
                    Type(new[] { "left", "middle", "right" }[Enumerable.Range(1, 3).First(i => Shown("mold image " + i) == mold) - 1]);
                    break;
                case MiniGameTangYuan: // as many balls in each bowl as it shows outlines
                    foreach (var (bowl, key) in new[] { ("left", "<leftArrow>"), ("middle", "<downArrow>"), ("right", "<rightArrow>") })
                        Type(Times(Enumerable.Range(1, 5).Count(i => Printed($"{bowl} outline {i}") == "[TangYuanOutline]"), key));
                    break;
                case MiniGameJiggae jiggae: // puts in each wanted ingredient that comes to the middle, passes the others
                    var wanted = Enumerable.Range(1, 5).Select(i => State("wanted " + i)).ToList();
                    for (int tries = 0; tries < 20 && CookingManager.I.activeMiniGame == game; tries++)
                    {
                        bool put = wanted.Contains(Field<List<int>>(jiggae, "_ingredientIndexes")[Field<int>(jiggae, "_ingredientIndex")]);
                        Type(put ? "<downArrow>" : "<rightArrow>");
                        Wait(put ? 0.5f : 0.25f);
                    }
                    break;
            }
        }

        /// Chops each part's pieces as the printed knife passes over them.
        static void Chop(MiniGame game)
        {
            var pieces = new[] { "piece 1", "piece 2", "piece 3" };
            foreach (var part in game.GetComponentsInChildren<MiniGameChoppingPart>(true))
            {
                Assert.True(WaitUntil(() => part.gameObject.activeInHierarchy, 5));
                while (pieces.Any(p => Printed(p).StartsWith("[Whole]")))
                {
                    Assert.True(WaitUntil(() => pieces.Any(p => Printed(p).StartsWith("[Whole]") && Mathf.Abs(Place(p).middle - Place("knife").middle) < 5), 5));
                    Type("<space>");
                    Wait(0.3f);
                }
            }
        }
    }
}

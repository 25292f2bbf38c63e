// The host's scenes: one builder per scene name, registered with the stand-in SceneManager.
using System.Collections.Generic;
using System.Linq;
using MB_Scripts;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks.Conditions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Cinemachine;
using Core;
using Core.Dish;
using Core.GuidedTutorial;
using Core.LevelManagement;
using Core.Words;
using Core.Words.Generator;
using MB_Scripts.UI;
using NodeCanvas.BehaviourTrees;
using TMPro;
using UnityAtoms.BaseAtoms;
using static Host.Build;
using K = UnityEngine.InputSystem.Key;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// The six scene names share four builders: "GameplayTesting" and "Cutscene" build the same
        /// restaurant as "Gameplay", so a change to Gameplay reaches all three. LoadFirst asks for
        /// "MainMenu" by the name registered here.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterBuilder("MainMenu", MainMenu);
            SceneManager.RegisterBuilder("Gameplay", Gameplay);
            SceneManager.RegisterBuilder("GameplayTesting", Gameplay);
            SceneManager.RegisterBuilder("Cutscene", Gameplay);
            SceneManager.RegisterBuilder("Credits", Credits);
            SceneManager.RegisterBuilder("Wishlist", Wishlist);
        }

        public static void LoadFirst() => SceneManager.LoadScene("MainMenu");

        /// Every scene's camera.
        static GameObject Camera()
        {
            var camera = Go("Main Camera");
            // Unity's Camera.main looks a camera up by the "MainCamera" tag, so every scene's
            // camera carries it.
            camera.tag = "MainCamera";
            camera.Add<UnityEngine.Camera>();
            return camera;
        }

        /// The scene singletons every scene's UI reaches; built last, so they are the last to go when the scene unloads.
        static void Singletons()
        {
            // The indicator sits on the text object made here, which starts with the line "Caps
            // Lock is on".
            Text(Go("caps lock").transform, "caps lock", "Caps Lock is on").gameObject.Add<CapslockIndicatorUI>();
            Go("KeyboardLayout").Add<KeyboardLayout>();
            Go("CacheManager").Add<CacheManager>();
        }

        // ---- Main menu ------------------------------------------------------------------------

        /// The title, the main menu and its screens; a state machine on the "global" blackboard's menuState shows one at a time.
        static void MainMenu()
        {
            Camera();
            var root = Go("Menu");
            root.Add<Canvas>();
            var background = Img(root.transform, "background");
            var fsm = ScriptableObject.CreateInstance<FSM>();
            // The machine starts in an empty state that goes to the screen a scene change asked for (menuState), else to the title.
            fsm.states.Add(new FSMState { name = "Entry" });
            // Collects the Escape key of every view that has a parent screen; MainMenuManager
            // receives them as its backButtons.
            var back = new List<ButtonKeyObject>();

            // Each call adds a view object under the menu root with false as Go's third argument,
            // a state for it, and a transition into that state whose condition is global/menuState
            // equal to the view's state. With a parent it also adds a transition back to the
            // parent on global/backTrigger (reset once taken) and an Escape key named "back". The
            // background variant also receives the shared background image.
            GameObject View(UIMenuState state, UIMenuState? parent, bool withBackground = false)
            {
                var view = Go(state.ToString(), root.transform, false);
                fsm.states.Add(withBackground
                    ? new MenuViewBackgroundState { name = state.ToString(), State = state, menuObject = view, backgroundImage = background, backgroundSprite = new BBParameter<Sprite>() }
                    : new MenuViewState { name = state.ToString(), State = state, menuObject = view });
                // State names and transition targets both come from state.ToString(), so the two
                // always match; renaming a state by hand here would leave its transitions pointing
                // at no state.
                fsm.transitions.Add(new FSMTransition { to = state.ToString(), condition = new CheckVariable { variable = "global/menuState", value = state } });
                if (parent != null)
                {
                    // parent is checked non-null above, so parent.ToString() gives the enum name,
                    // e.g. "MainMenu", the same name its own state was added under.
                    fsm.transitions.Add(new FSMTransition { from = state.ToString(), to = parent.ToString(), condition = new CheckVariable { variable = "global/backTrigger", value = true, reset = true } });
                    back.Add(Key(view.transform, "back", K.Escape));
                }
                return view;
            }

            // The title view has no parent, so it gets no back key and no backTrigger transition.
            var title = View(UIMenuState.Start, null);
            Text(title.transform, "title", "Typing Restaurant");
            var version = Go("version", title.transform);
            version.Add<TextMeshProUGUI>();
            version.Add<VersionNumberUI>();
            var start = Words(title.transform, "start", "`start`", "Menu/Start");

            var main = View(UIMenuState.MainMenu, UIMenuState.Start);
            var play = Words(main.transform, "play", "`play`", "Menu/Play");
            var endless = Words(main.transform, "endless", "`endless`", "Menu/Endless");
            var settings = Words(main.transform, "settings", "`settings`", "Menu/Settings");
            var language = Words(main.transform, "language", "`language`", "Menu/Language");
            var help = Words(main.transform, "help", "`help`", "Menu/Help");
            var about = Words(main.transform, "about", "`about`", "Menu/About");

            // The three level screens chain back one step at a time: detail to level list, level
            // list to books, books to main menu, and all three show the shared background.
            var books = LevelSelect(View(UIMenuState.LevelSelect, UIMenuState.MainMenu, true));
            Levels(View(UIMenuState.LevelSelectDetail, UIMenuState.LevelSelect, true));
            LevelDetail(View(UIMenuState.LevelDetail, UIMenuState.LevelSelectDetail, true));
            Text(View(UIMenuState.Help, UIMenuState.MainMenu).transform, "help", "Type the words you see.", "Menu/HelpText");
            Text(View(UIMenuState.About, UIMenuState.MainMenu).transform, "about", "A typing restaurant game.", "Menu/AboutText");
            Settings(View(UIMenuState.Settings, UIMenuState.MainMenu).transform);
            Language(View(UIMenuState.Language, UIMenuState.MainMenu));
            Endless(View(UIMenuState.Endless, UIMenuState.MainMenu));

            // The main menu's word objects and the collected back keys reach MainMenuManager as
            // pairs of field names and values; "booksObject" is the container LevelSelect returns.
            root.Add<MainMenuManager>("start", start, "startGame", play, "setting", settings, "help", help, "language", language, "about", about,
                "endless", endless, "booksObject", books, "backButtons", back.ToArray());
            // This transition has no condition and runs from Entry to the title view.
            fsm.transitions.Add(new FSMTransition { from = "Entry", to = UIMenuState.Start.ToString() });
            // The owner is added after every state and transition is in the machine.
            root.Add<FSMOwner>("graph", fsm);
            Singletons();
        }

        /// The restaurant books: one (the template) is copied per progression by MainMenuManager.
        static GameObject LevelSelect(GameObject view)
        {
            var books = Go("books", view.transform);
            // A single book is instantiated from the prefab and named "book"; it is the template
            // copied per progression.
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/ProgressionBookUI"), books.transform).name = "book";
            // Left and right arrows move between books and Enter opens the one shown.
            books.Add<LevelSelectBooksUI>("prevButton", Key(view.transform, "previous", K.LeftArrow),
                "nextButton", Key(view.transform, "next", K.RightArrow), "selectButton", Key(view.transform, "open", K.Enter));
            Difficulty(view.transform);
            return books;
        }

        /// The open book: two pages of the progression's levels; typing a level's title opens its detail.
        static void Levels(GameObject view)
        {
            // The "back" key read here exists because View gave this view a parent; building the
            // view without one would leave backButton without its key.
            view.Add<LevelSelectionUI>("imageOpenBook", Img(view.transform, "open book"), "backButton", view.Child<ButtonKeyObject>("back"),
                "prevButton", Key(view.transform, "previous page", K.LeftArrow), "nextButton", Key(view.transform, "next page", K.RightArrow),
                "groupPositionLeft", Go("left page", view.transform).transform, "groupPositionRight", Go("right page", view.transform).transform);
            Difficulty(view.transform);
        }

        static void LevelDetail(GameObject view)
        {
            // Enter starts the level. The "Level/Label" term is passed as the level text's
            // localized string, and LevelDetail reuses the Scorebar and Leaderboard builders also
            // used by the result screen.
            view.Add<LevelDetailUI>("levelText", Text(view.transform, "level"), "levelTitleText", Text(view.transform, "title"),
                "highScoreValueText", Text(view.transform, "best"), "levelDescriptionText", Text(view.transform, "description"),
                "questStar", Go("quest star", view.transform).Add<SpriteState>(), "start", Key(view.transform, "start", K.Enter),
                "scorebar", Scorebar(view.transform), "notepadTransform", Rect(view.transform, "notepad"),
                "leaderboardGameObject", Leaderboard(view.transform), "levelLocalizedString", Term("Level/Label"));
        }

        /// The difficulty, picked with the up and down arrows where the books and levels shown follow it.
        static void Difficulty(Transform parent)
        {
            var difficulty = Go("difficulty", parent);
            // Down arrow is easier and up arrow is harder.
            difficulty.Add<DifficultySelectorUI>("prevDifficultyButton", Key(difficulty.transform, "easier", K.DownArrow),
                "nextDifficultyButton", Key(difficulty.transform, "harder", K.UpArrow), "difficultyText", Text(difficulty.transform, "difficulty"));
        }

        /// The settings rows, moved through with the arrow keys: volumes, the toggles of SettingManager, resets and Twitch.
        static SettingsUI Settings(Transform parent)
        {
            var go = Go("settings", parent);
            // Both singletons are shared, so the menu's settings and the pause menu's settings
            // (each built by this method) show and change the same variables.
            var settings = SingletonSO<SettingManager>.I;
            var audio = SingletonSO<AudioManager2>.I;
            var rows = new List<SettingOptionUI>();
            // Every row made through this local function is recorded in creation order, which
            // becomes the options array: the volume row, the nine toggle rows, then the four
            // action rows.
            SettingOptionUI Row(string name) { rows.Add(Scenes.Row(go.transform, name)); return rows[^1]; }

            var volume = Row("volume");
            // The three volume controls sit side by side in the single volume row, each with a
            // term such as "Settings/MasterVolume".
            var controls = new[] { ("master", audio.masterVolume, "MasterVolume"), ("music", audio.bgmVolume, "MusicVolume"), ("effects", audio.sfxVolume, "SfxVolume") }
                .Select(v => FloatOption(volume.transform, v.Item1, v.Item2, "Settings/" + v.Item3)).ToArray();
            // The three volume controls are handed to MasterControlUI on the volume row as one
            // group.
            volume.gameObject.Add<MasterControlUI>("controls", controls);
            foreach (var (name, variable, term) in new[] { ("fullscreen", settings.enableFullscreen, "Fullscreen"), ("case", settings.enableCaseSensitive, "CaseSensitive"),
                ("numbers", settings.enableUseNumber, "UseNumber"), ("symbols", settings.enableUseSymbol, "UseSymbol"), ("keys", settings.enableKeypressIndicator, "KeypressIndicator"),
                ("capslock", settings.enableCapslockIndicator, "CapslockIndicator"), ("tutorial", settings.enableTutorial, "Tutorial"),
                ("stream", settings.enableStreamIntegrations, "StreamIntegrations"), ("rats", settings.enableTwitchMouse, "TwitchMouse") })
                Toggle(Row(name).transform, name, variable, "Settings/" + term);
            // An action row whose typed word is its own name, e.g. `reset`, with the term under
            // "Settings/".
            TextWithWordObject Action(string name, string term) => Words(Row(name).transform, name, $"`{name}`", "Settings/" + term);
            // The Twitch account signed in with, next to the connect and logout words.
            var account = Go("twitch account", go.transform);
            account.Add<TextMeshProUGUI>();
            // The account text reads the Twitch manager's twitchAccountName variable through a
            // StringReference built by Reference.
            account.Add<ShowStringTMP>("value", Reference<StringReference>(SingletonMB<TwitchIntegrationManager>.I.Get<StringVariable>("twitchAccountName")));
            // C# evaluates arguments left to right, so the four Action calls add their rows before
            // rows.ToArray() runs and options holds all 14 rows; moving the "options" pair before
            // them would leave the action rows out.
            return go.Add<SettingsUI>("resetButton", Action("reset", "Reset"), "resetTutorialButton", Action("tutorials", "ResetTutorial"), "connectTwitch", Action("twitch", "ConnectTwitch"),
                "logoutTwitch", Action("logout", "LogoutTwitch"), "options", rows.ToArray());
        }

        static void Language(GameObject view)
        {
            // The displayed language changes with the left and right arrows.
            view.Add<SelectLanguageUI>("displayText", Text(view.transform, "language"), "prevButton", Key(view.transform, "previous", K.LeftArrow),
                "nextButton", Key(view.transform, "next", K.RightArrow));
        }

        /// Endless mode: the restaurant, the counts and switches of EndlessSettings, the dishes, customers and upgrades to play with, and the start word.
        static void Endless(GameObject view)
        {
            var endless = SingletonSO<EndlessSettings>.I;
            // The rows are used by position below: 0 counts, 1 switches, 2 speeds, 3 dishes, 4
            // customers, 5 upgrades; reordering these names moves controls into the wrong rows.
            var rows = new[] { "counts", "switches", "speeds", "dishes", "customers", "upgrades" }.Select(name => Row(view.transform, name)).ToArray();
            // Each count is a variable, a term and an inclusive range: customer group 1 to 4,
            // dine-in orders 0 to 4, take-out orders 0 to 4. Its word is the lowercased term, e.g.
            // `maxcustomergroup`.
            var counts = new[] { (endless.maxCustomerGroup, "MaxCustomerGroup", 1, 4), (endless.maxDineInOrder, "MaxDineInOrder", 0, 4), (endless.maxTakeOutOrder, "MaxTakeOutOrder", 0, 4) }.Select(c =>
            {
                var go = Go(c.Item2, rows[0].transform);
                // The selected state is a SpriteState on the selector's own object; right arrow
                // raises the value, left arrow lowers it.
                return go.Add<ValueSelectorUI>("variable", c.Item1, "minValue", c.Item3, "maxValue", c.Item4, "selectedState", go.Add<SpriteState>(),
                    "valueText", Text(go.transform, c.Item2 + " value"), "textObject", Words(go.transform, c.Item2, $"`{c.Item2.ToLower()}`", "Endless/" + c.Item2),
                    "nextButton", Key(go.transform, "more", K.RightArrow), "prevButton", Key(go.transform, "fewer", K.LeftArrow));
            }).ToArray();
            // The three selectors share the counts row through one ValueSelectorGroup.
            rows[0].gameObject.Add<ValueSelectorGroup>("valueSelectors", counts);
            foreach (var (variable, term) in new[] { (endless.enableRat, "EnableRat"), (endless.enableCustomerPatience, "EnableCustomerPatience"), (endless.enableMinigameTimer, "EnableMinigameTimer") })
                Toggle(Go(term, rows[1].transform).transform, term, variable, "Endless/" + term);
            var speeds = new[] { (endless.globalSpeed, "GlobalSpeed"), (endless.wordLength, "WordLength"), (endless.customerSpawnRate, "CustomerSpawnRate"), (endless.ratSpawnRate, "RatSpawnRate") }
                .Select(v => FloatOption(rows[2].transform, v.Item2, v.Item1, "Endless/" + v.Item2)).ToArray();
            rows[2].gameObject.Add<MasterControlUI>("controls", speeds);
            // Only the highlighted row's arrows change its values.
            foreach (var row in rows)
                foreach (var key in row.GetComponentsInChildren<ButtonKeyObject>(true).Where(k => k.keyCode is K.LeftArrow or K.RightArrow))
                    row.onHighlighted.AddListener(key.SetReceiveInput);
            DishGroupUI Pick(Transform parent, string name)
            {
                // A dish or customer slot, created with false as Go's third argument, with an
                // image, an "off" child and a word object whose text starts empty.
                var pick = Go(name, parent, false);
                return pick.Add<DishGroupUI>("dishImage", pick.Add<Image>(), "disableGo", Go("off", pick.transform), "textWordObject", Words(pick.transform, name + " word", ""));
            }
            UpgradeGroupUI Upgrade(Transform parent, string name)
            {
                var up = Go(name, parent, false);
                // Each upgrade slot has three stage indicators, all named "stage".
                return up.Add<UpgradeGroupUI>("image", up.Add<Image>(), "disableObject", Go("off", up.transform),
                    "indicators", Enumerable.Range(0, 3).Select(i => Img(up.transform, "stage")).ToArray(), "textWordObject", Words(up.transform, name + " word", ""));
            }
            // PageUp and PageDown switch the restaurant shown, and each of the three lower rows
            // has four slots plus its own page control; the restaurant list comes from GlobalRef's
            // levelProgressions.
            view.Add<EndlessUI>("options", rows, "startEndless", Words(view.transform, "start", "`start`", "Endless/Start"), "restaurant", SingletonSO<GlobalRef>.I.levelProgressions,
                "prevButton", Key(view.transform, "previous", K.PageUp), "nextButton", Key(view.transform, "next", K.PageDown),
                "restaurantBookImage", Img(view.transform, "book"),
                "dishGroupUis", Enumerable.Range(1, 4).Select(i => Pick(rows[3].transform, "dish " + i)).ToArray(), "pageControl", Pages(rows[3].transform),
                "customerGroups", Enumerable.Range(1, 4).Select(i => Pick(rows[4].transform, "customer " + i)).ToArray(), "customerPageControl", Pages(rows[4].transform),
                "upgradeGroupUis", Enumerable.Range(1, 4).Select(i => Upgrade(rows[5].transform, "upgrade " + i)).ToArray(), "upgradePageControl", Pages(rows[5].transform));
        }

        /// A row of a list moved through with the arrow keys.
        static SettingOptionUI Row(Transform parent, string name)
        {
            // Each row is a fresh copy of the SettingOptionUI prefab under parent, renamed so it
            // can be found by name.
            var row = Object.Instantiate(Resources.Load<SettingOptionUI>("Prefabs/SettingOptionUI"), parent);
            row.name = name;
            return row;
        }

        /// A switch: typing its word flips the variable; its icon shows [On] or [Off].
        static void Toggle(Transform parent, string name, BoolVariable variable, string term)
        {
            // The icon is a child named "<name> is", while ToggleOptionUI goes on the parent
            // itself. In Settings that parent is the row; in Endless it is a plain object in the
            // switches row.
            var icon = Go(name + " is", parent);
            parent.gameObject.Add<ToggleOptionUI>("variable", variable, "triggerText", Words(parent, name, $"`{name.ToLower()}`", term),
                "spriteIcon", icon.Add<SpriteState>("image", icon.Add<Image>(), "sprites", new[] { Resources.Load<Sprite>("Sprites/Off"), Resources.Load<Sprite>("Sprites/On") }));
        }

        /// A 0..1 value shown as ten steps and a percentage; left and right change it while its row is highlighted.
        static FloatOptionUI FloatOption(Transform parent, string name, FloatVariable variable, string term)
        {
            // The value text is a TextMeshPro child that reads the variable through a
            // FloatReference and shows it as a percent.
            var control = Go(name, parent);
            var shown = Go(name + " value", control.transform);
            shown.Add<TextMeshProUGUI>();
            shown.Add<ShowFloatTMP>("floatValue", Reference<FloatReference>(variable), "asPercent", true);
            var background = Go("background", control.transform);
            // Ten UISquircle "step" objects serve as the indicators, and the left and right keys
            // lower or raise the value; the typed word is the lowercased name, e.g. `master`.
            return control.Add<FloatOptionUI>("floatVar", variable, "background", background.Add<SpriteState>("image", background.Add<Image>()),
                "indicators", Enumerable.Range(0, 10).Select(i => Go("step", control.transform).Add<UnityEngine.UI.Extensions.UISquircle>()).ToArray(),
                "decreaseButton", Key(control.transform, "less", K.LeftArrow), "increaseButton", Key(control.transform, "more", K.RightArrow),
                "text", Text(control.transform, name + " label"), "TextWithWordObject", Words(control.transform, name, $"`{name.ToLower()}`", term));
        }

        static PageControlUI Pages(Transform parent)
        {
            var go = Go("pages", parent);
            // PageUp and PageDown turn pages, the page text uses the "Level/Page" term, and a
            // CanvasGroup on the same object is passed in with them.
            return go.Add<PageControlUI>("localizedPage", Term("Level/Page"), "prevButton", Key(go.transform, "previous page", K.PageUp),
                "nextButton", Key(go.transform, "next page", K.PageDown), "displayText", Text(go.transform, "page"), "canvasGroup", go.Add<CanvasGroup>());
        }

        static ScorebarUI Scorebar(Transform parent)
        {
            var bar = Go("scorebar", parent);
            // Three goal markers, each with NoStar then Star sprites; the cast makes the array a
            // UIState[] rather than a SpriteState[].
            var markers = Enumerable.Range(1, 3).Select(i => Go("star goal " + i, bar.transform)).Select(m => (UIState)m.Add<SpriteState>("image", m.Add<Image>(),
                "sprites", new[] { Resources.Load<Sprite>("Sprites/NoStar"), Resources.Load<Sprite>("Sprites/Star") })).ToArray();
            // The fill is a rect child of the bar, given with the markers to ScorebarUI.
            return bar.Add<ScorebarUI>("fill", Rect(bar.transform, "fill"), "goalMarkers", markers);
        }
    
        /// The credits scroll (faster while a key is held), then back to the level books.
        static void Credits()
        {
            Camera();
            var go = Go("Credits");
            go.Add<Canvas>();
            var scroll = Go("scroll", go.transform);
            // The scroll carries an Animator with a stateLength field and an AnimatorEvent;
            // CreditsManager receives that Animator.
            scroll.Add<Animator>("stateLength", 15f);
            scroll.Add<AnimatorEvent>();
            Text(scroll.transform, "credits", "Thanks for playing!\nA typing restaurant game.");
            // The music path is the BGM event prefix joined with the main menu track's event name.
            go.Add<CreditsManager>("scrollAnimator", scroll.GetComponent<Animator>(), "bgm", AudioManager2.BGM_EVENT_PATH + SoundEvent.BGM.UI.MainMenu);
            Singletons();
        }

        /// The end of the demo: the best sales of the restaurant's levels, the store page and the way back to the menu.
        static void Wishlist()
        {
            Camera();
            var go = Go("Wishlist");
            go.Add<Canvas>();
            // Three level rows, each with a best-sales text ("best sales 1" to "best sales 3") and
            // three star sprites.
            var levels = Enumerable.Range(1, 3).Select(i =>
            {
                var row = Go("level " + i, go.transform);
                var high = Go("best", row.transform);
                return high.Add<LevelHighscoreUI>("highscoreUI", Text(high.transform, "best sales " + i), "starsIcon", Enumerable.Range(1, 3).Select(s => Go("star", high.transform).Add<SpriteState>()).ToArray());
            }).ToArray();
            // WishlistManager also gets a "total sales" text for the summed result.
            go.Add<WishlistManager>("highscoreUIs", levels, "totalHighScore", Text(go.transform, "total sales"));
            var url = go.Add<OpenURL>("url", "https://store.steampowered.com/");
            // Typing `wishlist` opens the store page through the OpenURL component.
            Words(go.transform, "wishlist", "`wishlist`").OnTriggered.AddListener(_ => url.DoOpenURL());
            // Typing `menu` returns to the level selection screen.
            Words(go.transform, "menu", "`menu`", "Result/MainMenu").OnTriggered.AddListener(_ => SingletonSO<GlobalRef>.I.GoToScene_LevelSelection());
            Singletons();
        }

        // ---- Restaurant ---------------------------------------------------------------------

        /// A restaurant: the current level type's stations (one per item of its recipe), its tables and take-out spots,
        /// the door, the cash register, the chef, the tray and the HUD, upgrade, result, pause and cutscene screens.
        static void Gameplay()
        {
            var global = SingletonSO<GlobalRef>.I;
            // The level and its type are read once, when the scene is built, so all the stations
            // and tables follow the level current at load time.
            var levelType = global.CurrentLevel.levelType;
            var camera = Camera();
            camera.Add<CinemachineBrain>();
            camera.Add<CinemachineBrainEvent>();
            var vcam = Go("Virtual Camera").Add<CinemachineVirtualCamera>();
            Go("DebugShortcut").Add<DebugShortcut>();
            // The debug camera starts with false as Go's third argument and has its own virtual
            // camera, bounded by x from -10 to 10 and y from -6 to 6.
            Go("DebugCamera", null, false).Add<DebugCamera>("virtualCamera", Go("Debug Virtual Camera").Add<CinemachineVirtualCamera>(), "minPos", new Vector2(-10, -6), "maxPos", new Vector2(10, 6));

            var door = Go("Door").Add<Door>();
            door.transform.position = new Vector3(9, -4);
            // Customers and rats come in through the door and pass this trigger, which starts their tutorials.
            var intro = Go("IntroCollider", door.transform);
            intro.Add<IntroCollider>();
            // A 2 by 2 trigger box on a child of the door.
            intro.Add<BoxCollider2D>("isTrigger", true, "size", new Vector2(2, 2));
            var chefSpot = Go("ChefLocation").transform;
            chefSpot.position = new Vector3(0, 1);
            var chef = Go("Chef");
            // The recipe visualizer is a copy of GlobalRef's prefab, made a child of the chef.
            chef.Add<Chef>("recipeVisualizer", Object.Instantiate(global.RecipeVisualizerPrefab, chef.transform));

            // x starts at -8 and is raised by 2 before each use, so stations stand at y 3 and x
            // -6, -4, -2 and on; three items give -6, -4, -2.
            var x = -8f;
            // Items are every ItemNode in every dish the level can ask for; Distinct gives an item
            // shared by two dishes a single station.
            var items = global.CurrentLevel.GetAllPossibleDish().SelectMany(LevelType.GetAllNodes).OfType<ItemNode>().Distinct();
            foreach (var node in items) Station(node, new Vector3(x += 2, 3));
            // After the level type's tables, one more for each stage of the seat upgrade, switched on by an UpgradeListener once it is bought.
            var seats = Resources.Load<AbstractUpgradeEffect>("Upgrades/SeatUpgrade");
            // Tables are spaced 4 apart from x -6 at y -2. For example, maxDineIn 2 and a seat
            // upgrade with two stages give four tables at x -6, -2, 2 and 6; the last two get
            // thresholds 2-2+1 = 1 and 3-2+1 = 2.
            for (int i = 0; i < levelType.maxDineIn + seats.GetMaxStageCount(); i++)
            {
                var table = DineInTable(i, new Vector3(-6 + 4 * i, -2));
                // The level type's own tables get no listener and stay active.
                if (i < levelType.maxDineIn) continue;
                var listener = table.Add<UpgradeListener>();
                listener.onValueChanged.AddListener(table.SetActive);
                listener.stageTrueThreshold = i - levelType.maxDineIn + 1;
                listener.upgrade = seats;
            }
            // Take-out spots stand 1.5 apart from x 4 at y -4 and are named from "take-out 1".
            for (int i = 0; i < levelType.maxTakeOut; i++) Go("take-out " + (i + 1)).Add<Seat>().transform.position = new Vector3(4 + 1.5f * i, -4);
            CashRegister(new Vector3(6, 0));

            var ui = Go("UI");
            ui.Add<Canvas>();
            Tray(ui.transform);
            var hud = Go("HUD", ui.transform);
            var sales = Go("sales", hud.transform);
            sales.Add<TextMeshProUGUI>();
            sales.Add<ShowIntTMP>("value", Reference<IntReference>(global.totalSales));
            Go("clock", hud.transform).Add<GameTimer>("timeLeftVariable", global.timeElapsed, "timerText", Text(hud.transform, "clock"));
            // Set fills the scorebar's score with totalSales after the bar is built.
            hud.Add<HUD>("canvasGroup", hud.Add<CanvasGroup>(), "scorebarUI", Scorebar(hud.transform).Set("score", global.totalSales));
            // Only endless levels get the extra bar.
            if (global.CurrentLevel.isEndless) EndlessScorebar(hud.transform);
            // The cutscene HUD is created with false as Go's third argument; Enter continues and
            // typing `skip` skips.
            var cutscene = Go("CutsceneHUD", ui.transform, false);
            cutscene.Add<CutsceneHUD>("continueButton", Key(cutscene.transform, "continue", K.Enter), "skipWordObject", Words(cutscene.transform, "skip", "`skip`", "Cutscene/Skip"));
            UpgradeScreen(ui.transform);
            ResultScreen(ui.transform);
            Tutorial(ui.transform);
            SideQuest(hud.transform);
            // Pause takes the UI object itself because it adds its controllers and keys to it.
            Pause(ui);

            // The managers come after what uses them, so they are still there while the rest unloads.
            Go("StoryManager").Add<StoryManager>();
            Go("Stage").Add<StoryContextRef>();
            Go("GlobalRestaurantManager").Add<GlobalRestaurantManager>();
            // Seven managers, each on its own object named after its type.
            foreach (var type in new[] { typeof(CookingManager), typeof(RestaurantEvents), typeof(ScorePopupManager), typeof(SideQuestManager), typeof(KeepInCameraBound), typeof(Pathfinding), typeof(PauseListener) })
                Go(type.Name).AddComponent(type);
            // The scene's level start raises the Twitch bot's level-changed event, as its event wiring would.
            var levelChanged = SingletonMB<TwitchIntegrationManager>.I.onLevelChanged;
            // FindObjectOfType reaches the RestaurantEvents added just above, so this line has to
            // stay after that loop; the listener drops the event's argument.
            Object.FindObjectOfType<RestaurantEvents>().OnLevelStarted.AddListener(_ => levelChanged.Raise());
            Go("ObjectPoolManager").Add<ObjectPoolManager>();
            Go("WPMTracker").Add<WPMTracker>("wpmVariable", global.wpm);
            SteamAchievements();
            Go("ItemJumpManager").Add<ItemJumpManager>("simpleItemUIPrefab", Resources.Load<SimpleTrayItemUI>("Prefabs/SimpleTrayItemUI"));
            // Only the "customer" key has its own generator, a preset text generator loaded from
            // "Words/Gen_Customer"; defaultGenerator draws on GlobalRef's default word bank.
            Go("RestaurantManager").Add<RestaurantManager>("CutsceneHUD", cutscene, "door", door, "chefLocation", chefSpot, "mainVirtualCamera", vcam,
                "generators", new Dictionary<string, ITextGenerator> { ["customer"] = new PresetTextGenerator { textGenSO = Resources.Load<TextGenSO>("Words/Gen_Customer") } },
                "defaultGenerator", new WordBankTextGenerator { WordBank = global.defaultWordBank });
            Singletons();
        }

        /// The Steam stats and achievements, and the bindings that feed them from the game's events.
        static void SteamAchievements()
        {
            // The Steam atoms are looked up by name, so every name used below has to exist as an
            // atom.
            var atoms = Prefabs.SteamAtoms;
            Go("SteamStatsAchievements").Add<SteamStatsAchievements>(
                "achievements", System.Enum.GetValues(typeof(Achievement)).Cast<Achievement>().Select(a => new Achievement_t(a, a.ToString(), "") { triggerEvent = (VoidEvent)atoms[a.ToString()] }).ToArray(),
                "stats", System.Enum.GetNames(typeof(SteamStats)).Select(n => new Stat_t { pchName = n, variable = n == nameof(SteamStats.RatKilled) ? SingletonSO<GlobalRef>.I.ratKilled : (IntVariable)atoms[n] }).ToArray());
            // The final dishes of every distinct recipe among the level progressions; a recipe
            // used by two progressions counts once.
            var dishes = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions.Select(p => p.levelType.recipe).Distinct().SelectMany(r => r.finalNodes).ToArray();
            // seniorCustomer is the last customer type, or null when there are none; the six
            // chapter-complete atoms are "CompleteChapter1" to "CompleteChapter6".
            var bindings = Go("SteamAchievementBindings").Add<SteamAchievementBindings>("allType", SingletonSO<GlobalRef>.I.customerTypes.ToArray(), "allDish", dishes,
                "seniorCustomer", SingletonSO<GlobalRef>.I.customerTypes.LastOrDefault(),
                "restaurantComplete", Enumerable.Range(1, 6).Select(i => atoms["CompleteChapter" + i]).ToArray());
            // Each field gets the atom named beside it, 21 pairs plus chapter1Star to chapter6Star
            // from StarChapter1 to StarChapter6, 27 in all; some names differ, e.g.
            // keyboardWarrior reads TypingGame and pacifistRun reads NoDiscrimination.
            foreach (var (field, atom) in new[] { ("wordTyped", "WordTyped"), ("allStars", "AllStars"), ("allStarsHard", "AllStarsHard"), ("dishCooked", "DishCooked"),
                ("pizzaServed", "PizzaServed"), ("noodleServed", "NoodleServed"), ("tacoServed", "TacoServed"), ("donburiServed", "DonburiServed"), ("bbqServed", "BBQServed"),
                ("indomieServed", "IndomieServed"), ("firstPerfect", "FirstPerfect"), ("firstUpgrade", "FirstUpgrade"), ("completeUpgrade", "CompleteUpgrade"),
                ("keyboardWarrior", "TypingGame"), ("meanChef", "MeanChef"), ("afterHours", "AfterHours"), ("peopleFavorite", "PeopleFavorite"), ("gourmetChef", "GourmetChef"),
                ("pacifistRun", "NoDiscrimination"), ("neverEndingFeast", "EndlessReach"), ("noTaskLeftBehind", "CompleteSideQuest") }
                .Concat(Enumerable.Range(1, 6).Select(i => ("chapter" + i + "Star", "StarChapter" + i))))
                bindings.Set(field, atoms[atom]);
        }

        /// A station for one recipe item: typing its word sends the chef to pick the item.
        static void Station(ItemNode node, Vector3 position)
        {
            // Each station is a copy of the ItemPicker prefab placed at position.
            var station = Object.Instantiate(Resources.Load<ItemPicker>("Prefabs/ItemPicker"), position, Quaternion.identity);
            station.itemNode = node;
            station.name = node.name;
            // The word text, the item image and the count text are renamed after the item, e.g.
            // "<item> item" and "<item> count", so each station's parts can be found by name.
            station.wordObject.GetComponent<WordObjectHighlighter>().textObject.name = node.name;
            station.GetComponent<TrayItemUI2>().Get<SpriteRenderer>("image").name = node.name + " item";
            station.GetComponentInChildren<StackUI>(true).text.name = node.name + " count";
        }

        /// A dine-in table: a seat with a table, customers sit left and right of it.
        static GameObject DineInTable(int index, Vector3 position)
        {
            var go = Go("table " + (index + 1));
            go.transform.position = position;
            // The two seats stand 1 unit left and right of the table and face it: the left one
            // stops facing right, the right one facing left, both at seat height 0.3.
            PointOfInterest Point(string name, float dx, PointOfInterest.StopDirection facing)
            {
                var p = Go(name, go.transform);
                p.transform.localPosition = new Vector3(dx, 0);
                return p.Add<PointOfInterest>("stopDirection", facing, "isSeat", true, "seatHeight", 0.3f);
            }
            // Seat and Table share the table's object.
            go.Add<Seat>();
            go.Add<Table>("left", Point("left", -1, PointOfInterest.StopDirection.Right), "right", Point("right", 1, PointOfInterest.StopDirection.Left));
            return go;
        }

        /// Typing its word takes the money of every customer group waiting to pay; it takes input only while one waits.
        static void CashRegister(Vector3 position)
        {
            var go = Go("cash register");
            go.transform.position = position;
            // The register's word object is a copy of GlobalRef's WordObjectPrefab, and the word
            // it matches is "cash".
            var word = Object.Instantiate(SingletonSO<GlobalRef>.I.WordObjectPrefab, go.transform);
            word.GetComponent<WordObjectHighlighter>().textObject.name = "cash register";
            word.gameObject.Add<WordObjectSetter>("wordMatchBase", new WordMatch.WordMatchSimple { value = "cash" });
            // Both behaviours start as AlwaysFalse.
            var input = go.Add<BoolController>("_enableBehaviour", BoolController.Behaviour.AlwaysFalse, "_disableBehaviour", BoolController.Behaviour.AlwaysFalse);
            var register = go.Add<CashRegister>("wordStack", go.Add<WordStack>("wordObject", word, "receiveInputController", input));
            // Completing the word triggers the register.
            word.OnWordCompleted.AddListener(register.Trigger);
            // The register's two events switch the word's input controller between its normal and
            // always-false modes.
            register.OnCanTrigger.AddListener(input.SetSameNormal);
            register.OnCannotTrigger.AddListener(input.SetSameAlwaysFalse);
        }

        /// The tray: up to eight slots, each trashed with its digit key.
        static void Tray(Transform parent)
        {
            var go = Go("Tray", parent);
            // The digit keys trash dishes only while no minigame plays (a minigame's own keys may be digits).
            var noMiniGame = go.Add<AtomsBoolController>("_links", new[] { new AtomsBoolController.AtomsBoolControllerLink { reference = SingletonSO<GlobalRef>.I.isMiniGameActive, invert = true } });
            var slots = new TraySlotUI[8];
            for (int i = 0; i < slots.Length; i++)
            {
                var slot = Go("tray " + (i + 1), go.transform);
                slots[i] = slot.Add<TraySlotUI>("index", i, "leftTray", Img(slot.transform, "left"), "midTray", Img(slot.transform, "mid"), "rightTray", Img(slot.transform, "right"), "slot", slot.Add<Image>(),
                    "delButton", Key(slot.transform, "trash " + (i + 1), K.Digit1 + i));
                // Each slot's delete key is linked to the no-minigame controller; the Delete key
                // below gets no such link.
                slots[i].delButton.receiveInputController.AddLink(noMiniGame);
            }
            var trash = Key(go.transform, "trash", K.Delete);
            go.Add<Tray>();
            go.Add<TrayUI>("slots", slots, "trashButton", trash);
        }

        /// Endless mode's bar: the time played and the sales, pushed in whenever they change (until the bar is gone).
        static void EndlessScorebar(Transform parent)
        {
            var sales = SingletonSO<GlobalRef>.I.totalSales;
            // The score text starts with the current sales value, since the handler below only
            // runs on later changes.
            var bar = Go("endless", parent).Add<EndlessScorebarUI>("timerText", Text(parent, "endless time"), "scoreText", Text(parent, "endless score", sales.Value.ToString()));
            System.Action<int> show = null;
            // show refers to itself so it can unregister, hence the null declaration first.
            // Unity's bool check on bar turns false once the bar is destroyed, so the first sales
            // change after that removes the handler.
            show = value => { if (bar) bar.SetValueText(value); else sales.Changed.Unregister(show); };
            sales.Changed.Register(show);
        }

        static void UpgradeScreen(Transform parent)
        {
            // The upgrade screen and its popup are both created with false as Go's third argument.
            var go = Go("UpgradeUI", parent, false);
            var popup = Go("upgrade popup", go.transform, false);
            popup.Add<UpgradePopup>("titleText", Text(popup.transform, "upgrade"), "upgradeImage", Img(popup.transform, "image"),
                "starCountText", Text(popup.transform, "stars"), "descText", Text(popup.transform, "upgrade description"), "priceText", Text(popup.transform, "price"),
                "buyButton", Words(popup.transform, "buy", "`buy`", "Upgrade/Buy"), "closeButton", Key(popup.transform, "close", K.Escape),
                "buySFX", Sfx(SoundEvent.SFX.UI.Success));
            // A level type without upgrade data gets an empty list and so no upgrade items.
            var upgrades = SingletonSO<GlobalRef>.I.CurrentLevel.levelType.upgradeData?.upgrades ?? new List<AbstractUpgradeEffect>();
            foreach (var upgrade in upgrades)
            {
                // The same upgrade fills both upgradeEffect and soRef.
                var item = Object.Instantiate(Resources.Load<UpgradeItemUI>("Prefabs/UpgradeItemUI"), go.transform).Set("upgradeEffect", upgrade, "soRef", upgrade);
                item.name = upgrade.name;
                item.tag = upgrade.name; // the upgrade tutorial finds the tray upgrade by its tag
                // The price text is renamed "<upgrade> price" so each upgrade's price can be found
                // by name.
                item.Get<TMPro.TextMeshProUGUI>("priceText").name = upgrade.name + " price";
            }
            var ui = go.Add<UpgradeUI>("starCountText", Text(go.transform, "stars"), "popup", popup);
            var done = Words(go.transform, "done", "`continue`", "Result/Continue");
            // The continue word carries the "DoneUpgrade" tag, and typing it calls FinishUpgrade.
            done.tag = "DoneUpgrade";
            done.OnTriggered.AddListener(_ => ui.FinishUpgrade());
        }

        static void SideQuest(Transform parent)
        {
            var go = Go("SideQuestUI", parent);
            var progress = Go("quest progress", go.transform);
            // The progress bar builds from a single segment template child.
            progress.Add<CircularProgressBarUI>("segmentTemplate", Go("segment", progress.transform).Add<RadialWipeUI>());
            var icon = Go("quest status", go.transform);
            // The status icon's sprites are QuestFailed first and QuestDone second.
            go.Add<SideQuestUI>("iconImage", Img(go.transform, "quest icon"), "progressBar", progress, "descLabel", Text(go.transform, "side quest"),
                "statusImage", Img(go.transform, "quest status background"), "statusIcon", icon.Add<SpriteState>("image", icon.Add<Image>(), "sprites", new[] { Resources.Load<Sprite>("Sprites/QuestFailed"), Resources.Load<Sprite>("Sprites/QuestDone") }));
        }

        /// The pause menu: opened with escape while pausing is allowed; it pauses the restaurant while open.
        static void Pause(GameObject ui)
        {
            var global = SingletonSO<GlobalRef>.I;
            // Paused is the Or of the pause menu being open and a forced pause, copied into
            // isPaused on every change.
            var paused = ui.Add<AtomsBoolController>("_combiner", BoolController.Combiner.Or,
                "_links", new[] { new AtomsBoolController.AtomsBoolControllerLink { reference = global.isPauseMenuActive }, new AtomsBoolController.AtomsBoolControllerLink { reference = global.isForcePaused } });
            paused.onValueChanged.AddListener(v => global.isPaused.Value = v);
            var pause = Key(ui.transform, "pause", K.Escape);
            // Releasing Escape opens the pause menu, and this key is gated by a controller that
            // follows canPause.
            pause.OnKeyReleased.AddListener(() => global.TogglePauseMenu(true));
            pause.receiveInputController.AddLink(Go("can pause", ui.transform).Add<AtomsBoolController>("_links", new[] { new AtomsBoolController.AtomsBoolControllerLink { reference = global.canPause } }));

            var go = Go("PauseMenuUI", ui.transform, false);
            var menu = go.Add<PauseMenuUI>();
            var open = Go("pause menu open", ui.transform).Add<AtomsBoolController>("_links", new[] { new AtomsBoolController.AtomsBoolControllerLink { reference = global.isPauseMenuActive } });
            // The menu object is created with false as Go's third argument, and its activity then
            // follows isPauseMenuActive.
            open.onValueChanged.AddListener(go.SetActive);
            Text(go.transform, "paused", "Paused", "Pause/Title");
            // A second Escape key inside the menu closes it, and closing calls
            // TogglePauseMenu(false) through OnClosed.
            var close = Key(go.transform, "resume key", K.Escape);
            close.OnKeyReleased.AddListener(menu.Close);
            menu.OnClosed.AddListener(() => global.TogglePauseMenu(false));
            Words(go.transform, "resume", "`resume`", "Pause/Resume").OnTriggered.AddListener(_ => menu.Close());
            Words(go.transform, "restart", "`restart`", "Pause/Restart").OnTriggered.AddListener(_ => global.RetryLevel());
            Words(go.transform, "main menu", "`main menu`", "Pause/MainMenu").OnTriggered.AddListener(_ => global.GoToScene_LevelSelection());
            // The pause menu reuses the Settings builder, hidden until `settings` is typed;
            // Backspace closes it, and the wiki works the same way.
            var settings = Settings(go.transform);
            settings.gameObject.SetActive(false);
            Key(settings.transform, "back", K.Backspace).OnKeyReleased.AddListener(menu.CloseSetting);
            Words(go.transform, "settings", "`settings`", "Menu/Settings").OnTriggered.AddListener(_ => menu.OpenSetting());
            var wiki = Wiki(go.transform);
            Key(wiki.transform, "back", K.Backspace).OnKeyReleased.AddListener(menu.CloseWiki);
            Words(go.transform, "wiki", "`wiki`", "Pause/Wiki").OnTriggered.AddListener(_ => menu.OpenWiki());
            // The menu's fields are set only after the keys, settings and wiki exist, with new
            // empty events for the settings hooks.
            menu.Set("closeKey", close, "settingsMenu", settings, "wikiMenu", wiki, "onSettingOpened", new UnityEngine.Events.UnityEvent(), "onSettingClosed", new UnityEngine.Events.UnityEvent());
        }

        /// The wiki: a bookmark per category, the unlocked entries of the open one, and the chosen entry's pages.
        static WikiUI Wiki(Transform parent)
        {
            var go = Go("wiki", parent, false);
            // Categories that fail to load are dropped by Unity's bool check on null.
            var categories = new[] { "Basics", "Dishes", "Customers" }.Select(n => Resources.Load<WikiCategorySO>("Wiki/" + n)).Where(c => c).ToArray();
            var bookmarks = categories.Select((c, i) =>
            {
                var mark = Go(c.name, go.transform);
                mark.Add<SpriteState>();
                Text(mark.transform, c.name + " tab", c.name, c.TitleLoc.mTerm);
                // Bookmark keys follow the loaded order: Basics F1, Dishes F2, Customers F3; if
                // Dishes failed to load, Customers would take F2.
                return Key(mark.transform, c.name + " key", K.F1 + i);
            }).ToArray();
            var content = Go("entry", go.transform);
            var customer = Go("customer", content.transform);
            // Each call makes three SpriteStates under the customer object, for patience and for
            // tips.
            SpriteState[] Stars(string name) => Enumerable.Range(1, 3).Select(i => Go(name, customer.transform).Add<SpriteState>()).ToArray();
            var entries = Rect(go.transform, "entries");
            // locked comes from the first loaded category, or null when none loaded; entries are
            // copies of the same row prefab Row uses.
            return go.Add<WikiUI>("categories", categories, "locked", categories.Length > 0 ? categories[0].Locked : null, "bookmarkButtons", bookmarks,
                "contentSelectionParent", entries, "contentSelectionPrefab", Resources.Load<SettingOptionUI>("Prefabs/SettingOptionUI"),
                "contentObject", content, "categoryTitle", Text(go.transform, "category"), "contentTitle", Text(content.transform, "entry title"),
                "contentDesc", Text(content.transform, "entry text"), "imageSize", content.Add<LayoutElement>(), "contentImage", Img(content.transform, "entry image"),
                "contentPrefabParent", Go("entry prefab", content.transform).transform, "pageControl", Pages(content.transform), "customerObject", customer.Add<CanvasGroup>(),
                "patience", Stars("patience"), "tips", Stars("tips"), "scrollRect", go.Add<ScrollRect>("content", entries));
        }

        static void ResultScreen(Transform parent)
        {
            var go = Go("ResultUI", parent);
            var panel = Go("result", go.transform);
            var questStar = Go("quest star", panel.transform);
            // ResultUI gets one quest star icon, with NoQuestStar then QuestStar sprites, and its
            // title and stat labels as localized terms.
            go.Add<ResultUI>("canvasGroup", panel.Add<CanvasGroup>(), "headerText", Text(panel.transform, "result"), "statsText", Text(panel.transform, "stats"),
                "notepadTransform", Rect(panel.transform, "notepad"), "leaderboardGameObject", Leaderboard(panel.transform),
                "challengesStarsIcon", new[] { questStar.Add<SpriteState>("image", questStar.Add<Image>(), "sprites", new[] { Resources.Load<Sprite>("Sprites/NoQuestStar"), Resources.Load<Sprite>("Sprites/QuestStar") }) },
                "scorebar", Scorebar(panel.transform), "continueButton", Words(panel.transform, "continue", "`continue`", "Result/Continue"),
                "retryButton", Words(panel.transform, "retry", "`retry`", "Result/Retry"), "mainMenuButton", Words(panel.transform, "menu", "`menu`", "Result/MainMenu"),
                "logo", Go("logo", panel.transform).Add<SpriteState>(), "successTitle", Term("Result/Success"), "failureTitle", Term("Result/Failure"),
                "salesGainedString", Term("Result/Sales"), "customerServedString", Term("Result/CustomersServed"), "completionTimeString", Term("Result/Time"),
                "wpmString", Term("Result/WPM"), "accuracyString", Term("Result/Accuracy"));
        }

        static void Tutorial(Transform parent)
        {
            var go = Go("GuidedTutorialManager", parent);
            // The manager follows the enableTutorial setting and runs its tutorials on a behaviour
            // tree owner on the same object.
            go.Add<GuidedTutorialManager>("enableTutorial", SingletonSO<SettingManager>.I.enableTutorial, "focusMask", Go("focus", go.transform).Add<CanvasGroup>(),
                "behaviourTreeOwner", go.Add<BehaviourTreeOwner>());
            // The popup is created with false as Go's third argument, and Enter continues.
            var popup = Go("TutorialPopUp", parent, false);
            var imageGroup = Rect(popup.transform, "image group");
            var buttonGroup = Rect(popup.transform, "buttons");
            popup.Add<TutorialPopUp>("imageGroup", imageGroup, "image", Img(imageGroup, "image"),
                "title", Text(popup.transform, "tutorial"), "description", Text(popup.transform, "tutorial text"),
                "buttonGroup", buttonGroup, "continueButton", Key(buttonGroup, "continue", K.Enter));
        }

        /// The leaderboards of a won level: completion time and WPM, each with its score histogram and the friends' best.
        static LeaderboardManager Leaderboard(Transform parent)
        {
            var go = Go("leaderboard", parent);
            var global = SingletonSO<GlobalRef>.I;
            // Each board has a graph with one bar template, five copies of the leaderboard item
            // prefab, and two scrollbar pins for now and best.
            LeaderboardUI Board(SteamLeaderboard.LeaderboardType type, FloatVariable variable, Steamworks.ELeaderboardSortMethod sort, Steamworks.ELeaderboardDisplayType display)
            {
                var board = Go(type + " leaderboard", go.transform);
                var graph = Go("graph", board.transform);
                graph.Add<HorizontalLayoutGroup>();
                var bar = Go("bar", graph.transform);
                bar.Add<Image>();
                Text(bar.transform, "bar label");
                var players = Enumerable.Range(1, 5).Select(i => Object.Instantiate(Resources.Load<LeaderboardItemUI>("Prefabs/LeaderboardItemUI"), board.transform)).ToArray();
                return board.Add<LeaderboardUI>("variable", variable, "nowText", Text(Go("now", board.transform).transform, type + " now"), "bestText", Text(board.transform, type + " best"),
                    "nowPin", Go("now pin", board.transform).Add<Scrollbar>(), "bestPin", Go("best pin", board.transform).Add<Scrollbar>(), "graphParent", graph.transform,
                    "graphBarTemplate", bar, "playerList", players, "sort", sort, "leaderboardType", type, "displayType", display);
            }
            // Time uses timeElapsedNormal, sorted ascending and shown in milliseconds; WPM uses
            // wpm, sorted descending and shown as a number.
            return go.Add<LeaderboardManager>("leaderboardUIs", new[] {
                    Board(SteamLeaderboard.LeaderboardType.Time, global.timeElapsedNormal, Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending, Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds),
                    Board(SteamLeaderboard.LeaderboardType.WPM, global.wpm, Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric) },
                "canvasGroup", go.Add<CanvasGroup>(), "levelText", Text(go.transform, "leaderboard level"), "levelDetailText", Text(go.transform, "leaderboard detail"), "levelString", Term("Level/Label"));
        }

        static I2.Loc.LocalizedString Term(string term) => new I2.Loc.LocalizedString { mTerm = term };

        /// <summary>
        /// The new reference has usage set to Variable, so it reads the given atom variable; Set
        /// returns the object, which lets the result be used inline.
        /// </summary>
        static T Reference<T>(object variable) where T : new() => new T().Set("_usage", UnityAtoms.AtomReferenceUsage.Variable, "_variable", variable);
    }
}

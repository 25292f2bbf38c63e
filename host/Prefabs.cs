// The host's prefabs: inactive templates built in code and registered with Resources by path.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Dish;
using Core.Words;
using I2.Loc;
using IngameDebugConsole;
using MB_Scripts;
using NodeCanvas.Framework;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;
using WordMatch;
using static Host.Build;
using K = UnityEngine.InputSystem.Key;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Every prefab is registered under "Prefabs/" plus its name. Link runs last because it
        /// loads several of these back by path, and they must be registered first.
        /// </summary>
        public static void Build()
        {
            // The same builder runs twice, so "WordObject" and "WordObjectUI" are two separate
            // inactive templates.
            Register("WordObject", WordObject("WordObject"));
            Register("WordObjectUI", WordObject("WordObjectUI"));
            Register("Actor", Actor());
            Register("CustomerUI", CustomerUI());
            Register("ScorePopupUI", Popup("ScorePopupUI", "score"));
            Register("HeartPopupUI", Popup("HeartPopupUI", "hearts"));
            // With a null label no label text is built, and PopupUI's label field is set to null.
            Register("MouseClickPopupUI", Popup("MouseClickPopupUI", null));
            Register("EatingVFX", EatingVFX());
            Register("AngryVFX", AngryVFX());
            // CapsLockHat is an inactive root with only its RectTransform.
            Register("CapsLockHat", Template("CapsLockHat"));
            Register("RecipeVisualizer", RecipeVisualizer());
            Register("Emoticon", Emoticon());
            Register("DialogueBox", DialogueBox());
            Register("KeyDisplayPopUp", KeyDisplayPopUp());
            Register("Rat", Rat("Rat"));
            Register("RatTwitch", Rat("RatTwitch"));
            Register("SimpleTrayItemUI", SimpleTrayItemUI());
            // The two level pages differ only in slot count: three slots versus one.
            Register("BaseLevelSelectionGroup", LevelPage("BaseLevelSelectionGroup", 3));
            Register("BaseLevelSelectionGroupSingle", LevelPage("BaseLevelSelectionGroupSingle", 1));
            Register("SettingOptionUI", SettingOption());
            Register("ItemPicker", Station());
            Register("UpgradeItemUI", UpgradeItem());
            Register("LeaderboardItemUI", LeaderboardItem());
            Register("ProgressionBookUI", Book());
            Register("GlobalBlackboard", GlobalBlackboard());
            Register("ScreenFXManager", ScreenFX());
            Register("TypingDisplayManager", TypingDisplay());
            Register("TwitchIntegrationManager", Twitch());
            Register("DebugLogManager", DebugConsole());
            Register("GlobalLeaderboard", Leaderboard());
            BuildMiniGames();
            Link();
        }

        /// Fields that point at data assets, set once every prefab is registered (the data points back at the prefabs).
        static void Link()
        {
            // Every link below reads its variables from the one GlobalRef singleton, so all
            // prefabs share the same variable objects.
            var global = SingletonSO<GlobalRef>.I;
            // Both rat templates get the same ratKilled reference.
            Resources.Load<Rat>("Prefabs/Rat").ratKilled = global.ratKilled;
            Resources.Load<Rat>("Prefabs/RatTwitch").ratKilled = global.ratKilled;
            // GetComponentsInChildren(true) also finds the controllers on the roots and inside
            // inactive children. A controller whose combiner is Or gets isForcePaused inverted and
            // isTutorial as it is. Every other controller gets isMiniGameActive,
            // isPauseMenuActive, isCutscene and isUpgrade, each inverted.
            foreach (var prefab in new[] { "Prefabs/ItemPicker", "Prefabs/CustomerUI" })
                foreach (var link in Resources.Load<GameObject>(prefab).GetComponentsInChildren<AtomsBoolController>(true))
                    link.Set("_links", (link.combiner == BoolController.Combiner.Or
                        ? new[] { (global.isForcePaused, true), (global.isTutorial, false) }
                        : new[] { global.isMiniGameActive, global.isPauseMenuActive, global.isCutscene, global.isUpgrade }.Select(v => (v, true)))
                        .Select(l => new AtomsBoolController.AtomsBoolControllerLink { reference = l.Item1, invert = l.Item2 }).ToArray());
            // The commands come from every GameCommand asset under Commands. The array is copied
            // into a list if the field is a list type.
            Resources.Load<TwitchIntegrationManager>("Prefabs/TwitchIntegrationManager").Set("commands", Resources.LoadAll<GameCommand>("Commands"));
            Resources.Load<GlobalLeaderboard>("Prefabs/GlobalLeaderboard").newLeaderboardApi = Resources.Load<GraphQlClient.Core.GraphApi>("Leaderboard/LeaderboardApi");
        }

        /// <summary>
        /// Prefixes every name with "Prefabs/", the path that Link and other loads use.
        /// </summary>
        static void Register(string name, GameObject go) => Resources.Register("Prefabs/" + name, go);

        /// An inactive root, so nothing wakes while the template is put together.
        static GameObject Template(string name)
        {
            // Go creates the object active. It is switched off here, before any component is
            // added.
            var go = Go(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Without a parent the object becomes an inactive template. With a parent it becomes a
        /// child whose own active flag stays on.
        /// </summary>
        static GameObject WordObject(string name, Transform parent = null)
        {
            var go = parent ? Go(name, parent) : Template(name);
            var word = go.Add<WordObject>();
            // The display text starts inactive. The visible word is a separate child named "word".
            var display = Text(go.transform, "display");
            display.gameObject.SetActive(false);
            // The sound paths are strings built by Sfx. Build.Fit turns each one into an
            // EventReference with that Path when the field has that type.
            go.Add<WordObjectHighlighter>("wordObject", word, "textObject", Text(go.transform, "word"), "displayTextObject", display,
                "canvas", go.Add<Canvas>(), "canvasGroup", go.Add<CanvasGroup>(),
                "sfxWordTyping", Sfx(SoundEvent.SFX.UI.WordTyping), "sfxWordError", Sfx(SoundEvent.SFX.UI.WordError), "sfxWordComplete", Sfx(SoundEvent.SFX.UI.WordComplete));
            return go;
        }

        /// Links that are on only while the shift plays: off while a minigame plays (only its words take input), under the pause
        /// menu, in a cutscene and in the upgrade shop, and while a forced pause (the result screen) holds, unless a tutorial step waits for typing.
        /// (Their variables are set in Link.)
        static BoolController.BoolControllerLink[] WhileShiftPlays(GameObject go) => new[] { go.Add<AtomsBoolController>(), go.AddComponent<AtomsBoolController>().Set("_combiner", BoolController.Combiner.Or) }
            .Select(c => new BoolController.BoolControllerLink { reference = c }).ToArray();

        /// <summary>
        /// Physics and animation sit on the root. The sprite, gun, hand, head and their attach
        /// points sit on children.
        /// </summary>
        static GameObject Actor()
        {
            var go = Template("Actor");
            go.Add<Animator>();
            go.Add<Rigidbody2D>();
            go.Add<BoxCollider2D>();
            var sprite = Go("actor", go.transform).Add<SpriteRenderer>();
            var facing = Go("facing", go.transform).transform;
            var gun = Go("gun", facing);
            var head = Go("head", go.transform).transform;
            // The head is raised 1.5 units, the same as the height value set below.
            head.localPosition = new Vector3(0, 1.5f, 0);
            var hand = Go("hand", facing).transform;
            // The gun and the hand hang under "facing", while the head hangs directly under the
            // root. "leaning" receives the sprite's Transform.
            go.Add<Actor>("spriteRenderer", sprite, "gun", gun.transform, "leaning", sprite.transform,
                "headPosition", head, "handPosition", hand, "headWearParent", Go("headWear", head).transform, "handGrabParent", Go("handGrab", hand).transform,
                "height", 1.5f, "sfxGunCocking", Sfx(SoundEvent.SFX.Gameplay.PelletGunCocking));
            return go;
        }

        static GameObject CustomerUI()
        {
            // The order area holds three request slots and the patience area holds three hearts.
            var go = Template("CustomerUI");
            var order = Go("order", go.transform);
            var requester = order.Add<DishRequester>();
            var slots = new DishRequesterSlotUI[3];
            for (int i = 0; i < slots.Length; i++)
            {
                var slot = Go("order " + (i + 1), order.transform);
                slots[i] = slot.Add<DishRequesterSlotUI>("image", slot.Add<Image>());
            }
            order.Add<DishRequesterUI>("slots", slots);
            var patience = Go("patience", go.transform);
            var hearts = new SpriteState[3];
            for (int i = 0; i < hearts.Length; i++)
            {
                var heart = Go("heart " + (i + 1), patience.transform);
                // Each heart's three sprites come from Sprites/, not Sprites/MiniGames/. Their
                // order is Empty, Half, Full.
                hearts[i] = heart.Add<SpriteState>("image", heart.Add<Image>(), "sprites", new[] { "HeartEmpty", "HeartHalf", "HeartFull" }.Select(n => Resources.Load<Sprite>("Sprites/" + n)).ToList());
            }
            var word = WordObject("customer", go.transform);
            // The word's text child is renamed from "word" to "customer", so both the word root
            // and its text are named "customer".
            word.GetComponent<WordObjectHighlighter>().textObject.name = "customer";
            // WhileShiftPlays adds two AtomsBoolControllers to the word object. Link fills their
            // variables because CustomerUI is one of the two prefabs it walks.
            word.Add<BoolController>("_links", WhileShiftPlays(word));
            go.Add<CustomerUI>("dishRequester", requester, "patienceIndicator", patience.Add<PatienceIndicatorUI>("spriteStates", hearts), "wordObject", word);
            return go;
        }

        static GameObject Popup(string name, string label)
        {
            var go = Template(name);
            go.Add<Animator>();
            // The AnimatorEvent and the Animator sit on the popup root.
            go.Add<PopupUI>("animatorEvent", go.Add<AnimatorEvent>(), "label", label == null ? null : Text(go.transform, label));
            return go;
        }

        static GameObject EatingVFX()
        {
            var go = Template("EatingVFX");
            var state = Go("plate", go.transform);
            // A one-element array of SpriteStates whose state drives a SpriteRenderer instead of
            // an Image.
            go.Add<AnimationSpriteStateController>("spriteStates", new[] { state.Add<SpriteState>("spriteRenderer", state.Add<SpriteRenderer>()) });
            return go;
        }

        static GameObject RecipeVisualizer()
        {
            var go = Template("RecipeVisualizer");
            go.Add<RecipeVisualizer>("leftImage", Img(go.transform, "combine left"), "rightImage", Img(go.transform, "combine right"));
            return go;
        }

        /// Over a customer who leaves angry.
        static GameObject AngryVFX()
        {
            var go = Template("AngryVFX");
            // The sprite is loaded from Sprites/Angry.
            go.Add<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Angry");
            return go;
        }

        static GameObject Emoticon()
        {
            var go = Template("Emoticon");
            go.Add<Emoticon>("spriteRenderer", go.Add<SpriteRenderer>());
            return go;
        }

        static GameObject DialogueBox()
        {
            var go = Template("DialogueBox");
            // The spoken text is a Words component with an empty raw text and no I2 term.
            go.Add<DialogueBox>("nameObject", Text(go.transform, "speaker"), "dialogueObject", Words(go.transform, "says", ""), "cg", go.Add<CanvasGroup>());
            return go;
        }

        static GameObject KeyDisplayPopUp()
        {
            // Its components get no fields set here.
            var go = Template("KeyDisplayPopUp");
            go.Add<TextMeshProUGUI>();
            go.Add<CanvasGroup>();
            go.Add<KeyDisplayPopUp>();
            return go;
        }

        static GameObject Rat(string name)
        {
            var go = Template(name);
            go.Add<Animator>();
            go.Add<Rigidbody2D>();
            go.Add<BoxCollider2D>();
            // The rat's word is a child WordObject, and its text is renamed "rat".
            var word = WordObject("word", go.transform);
            word.GetComponent<WordObjectHighlighter>().textObject.name = "rat";
            // A chat command's rat (RatTwitch) takes the viewer's word instead.
            if (name == "Rat") word.Add<WordObjectSetter>("wordMatchBase", new WordMatchSimple { value = "rat" });
            // The shot animation object starts inactive.
            var shot = Go("shot", go.transform, false);
            go.Add<Rat>("wordObject", word, "foodSR", Go("food", go.transform).Add<SpriteRenderer>(), "moneySprite", Resources.Load<Sprite>("Sprites/Money"),
                "ratShotAnimator", shot.Add<Animator>(), "sfxMouseAppear", Sfx(SoundEvent.SFX.Gameplay.MouseSpawn),
                "sfxMouseSteal", Sfx(SoundEvent.SFX.Gameplay.MouseSteal), "sfxMouseDie", Sfx(SoundEvent.SFX.Gameplay.MouseDying));
            return go;
        }

        static GameObject SimpleTrayItemUI()
        {
            var go = Template("SimpleTrayItemUI");
            go.Add<SimpleTrayItemUI>("spriteRenderer", go.Add<SpriteRenderer>(), "animator", go.Add<Animator>());
            return go;
        }

        /// <summary>
        /// Fills an existing slot rather than making a new object: three stars, a quest star,
        /// header words, a description and two images. The slot starts unlocked.
        /// </summary>
        static GameObject LevelUI2(Transform slot)
        {
            var high = Go("best", slot);
            var stars = new SpriteState[3];
            for (int i = 0; i < 3; i++) stars[i] = Go("star", high.transform).Add<SpriteState>();
            slot.gameObject.Add<LevelUI2>("headerUI", Words(slot, "level", ""), "descUI", Text(slot, "description"),
                "levelHighScoreUI", high.Add<LevelHighscoreUI>("highscoreUI", Text(high.transform, "best"), "starsIcon", stars, "sidequestStarIcon", Go("quest star", high.transform).Add<SpriteState>()),
                "image", Img(slot, "image"), "image2", Img(slot, "image2"), "_isUnlocked", true);
            // As wired in the editor: a locked level's title takes no input.
            var level = slot.GetComponent<LevelUI2>();
            // The listener's argument is fixed when it is added: false on OnLocked and true on
            // OnUnlocked.
            level.OnLocked.AddPersistentListener(level.headerUI, nameof(TextWithWordObject.SetReceiveInput), false);
            level.OnUnlocked.AddPersistentListener(level.headerUI, nameof(TextWithWordObject.SetReceiveInput), true);
            return slot.gameObject;
        }

        /// One book page with its level slots.
        static GameObject LevelPage(string name, int slots)
        {
            var go = Template(name);
            var levels = new LevelUI2[slots];
            // Each slot is named "slot 1", "slot 2" and so on. LevelUI2 turns each one into a
            // level.
            for (int i = 0; i < levels.Length; i++) levels[i] = LevelUI2(Go("slot " + (i + 1), go.transform).transform).GetComponent<LevelUI2>();
            go.Add<BaseLevelSelectionGroup>("levelUIs", levels);
            return go;
        }

        /// A station (the scene gives it its item): typing its word sends the chef to pick the item; it shows what it holds.
        static GameObject Station()
        {
            // The chef's standing spot sits one unit below the station's origin.
            var go = Template("ItemPicker");
            var spot = Go("chef spot", go.transform);
            spot.transform.localPosition = new Vector3(0, -1);
            spot.Add<PointOfInterest>();
            var stack = Go("stack", go.transform);
            var bar = Go("bar", stack.transform);
            Go("line", bar.transform).Add<geniikw.DataRenderer2D.UILine>();
            // The receive-input controller links the two AtomsBoolControllers that WhileShiftPlays
            // puts on the station root. Link reaches them because its child search includes the
            // root.
            go.Add<ItemPicker>("chefPosition", spot.transform, "wordStack", go.Add<WordStack>("wordObject", WordObject("word", go.transform), "receiveInputController", go.Add<BoolController>("_links", WhileShiftPlays(go))),
                "sfxFoodPicked", Sfx(SoundEvent.SFX.Gameplay.FoodPicked), "sfxFoodWarning", Sfx(SoundEvent.SFX.Gameplay.FoodWarning),
                "sfxFoodDone", Sfx(SoundEvent.SFX.Gameplay.FoodDone), "sfxFoodBurnt", Sfx(SoundEvent.SFX.Gameplay.FoodBurnt));
            // The count text and the bar both sit under "stack". The progress bar is an empty
            // RectTransform.
            go.Add<TrayItemUI2>("image", Go("item", go.transform).Add<SpriteRenderer>(),
                "stackUI", stack.Add<StackUI>("text", Text(stack.transform, "count"), "stackIndicator", bar.transform), "progressBar", Rect(go.transform, "progress"));
            return go;
        }

        /// An upgrade in the shop (the scene gives it its upgrade): typing its word opens it.
        static GameObject UpgradeItem()
        {
            var go = Template("UpgradeItemUI");
            // The price tag is a SpriteState with no Image or sprites set here.
            go.Add<UpgradeItemUI>("icon", go.Add<Image>(), "priceText", Text(go.transform, "price"), "wordObject", Words(go.transform, "upgrade", ""),
                "priceTag", Go("price tag", go.transform).Add<SpriteState>());
            return go;
        }

        static GameObject LeaderboardItem()
        {
            var go = Template("LeaderboardItemUI");
            // The row background is a SpriteState over an Image on the root.
            go.Add<LeaderboardItemUI>("background", go.Add<SpriteState>("image", go.Add<Image>()), "rankText", Text(go.transform, "rank"),
                "nameText", Text(go.transform, "player"), "valueText", Text(go.transform, "score"));
            return go;
        }

        /// A restaurant's book (MainMenuManager gives each its progression).
        static GameObject Book()
        {
            var go = Template("ProgressionBookUI");
            var stars = Go("stars", go.transform);
            // The stars text sits under starCollectedGroup. The locked image starts inactive.
            go.Add<ProgressionBookUI>("text", Text(stars.transform, "stars"), "canvasGroup", go.Add<CanvasGroup>(), "starCollectedGroup", stars.transform,
                "bookImage", Img(go.transform, "book"), "lockedImage", Go("locked", go.transform, false).Add<Image>(),
                "foodImage", Img(go.transform, "food"), "dimOverlay", Img(go.transform, "dim"));
            return go;
        }

        /// A row of a list moved through with the arrow keys (the wiki's entries).
        static GameObject SettingOption()
        {
            var go = Template("SettingOptionUI");
            var background = Go("background", go.transform);
            // The row's key is the Down arrow. onHighlighted gets a new UnityEvent<bool> instance.
            go.Add<SettingOptionUI>("background", background.Add<SpriteState>("image", background.Add<Image>()), "text", Text(go.transform, "entry"),
                "button", Key(go.transform, "go to entry", K.DownArrow), "onHighlighted", new UnityEngine.Events.UnityEvent<bool>());
            return go;
        }

        /// NodeCanvas' "global" blackboard, kept across scenes: the menu state machine's variables.
        static GameObject GlobalBlackboard()
        {
            var go = Template("GlobalBlackboard");
            // The three blackboard variables start as menuState Null, backTrigger false and
            // progressionIndex 0.
            var bb = go.Add<GlobalBlackboard>("identifier", "global");
            bb.variables["menuState"] = UIMenuState.Null;
            bb.variables["backTrigger"] = false;
            bb.variables["progressionIndex"] = 0;
            return go;
        }

        static GameObject ScreenFX()
        {
            var go = Template("ScreenFXManager");
            CanvasGroup Group(string name) => Go(name, go.transform).Add<CanvasGroup>();
            var show = Group("show image");
            // The fade, flash and show-image groups are separate CanvasGroups. The image and the
            // prefab container both sit under show image.
            go.Add<ScreenFXManager>("canvas", go.Add<Canvas>(), "fadeGroup", Group("fade"), "flashGroup", Group("flash"), "showImageGroup", show,
                "image", Img(show.transform, "image"), "prefabContainer", Go("prefab", show.transform).transform, "narrationText", Text(go.transform, "narration"));
            return go;
        }

        static GameObject TypingDisplay()
        {
            var go = Template("TypingDisplayManager");
            // The preview's active state is read from enableKeypressIndicator when the prefab is
            // built, which happens on each Boot.
            var preview = Go("keys typed", go.transform, SingletonSO<SettingManager>.I.enableKeypressIndicator.Value);
            preview.Add<KeyDisplaySpawner>("imeDisplay", Text(preview.transform, "composing"));
            go.Add<TypingDisplayManager>("canvas", go.Add<Canvas>(), "preview", preview);
            return go;
        }

        static GameObject Twitch()
        {
            var go = Template("TwitchIntegrationManager");
            var api = go.Add<TwitchApiCallHelper>();
            // The OAuth component and the manager share one TwitchApiCallHelper. The three atoms
            // are created here by name instead of being loaded.
            go.Add<TwitchIntegrationManager>("oauth", go.Add<TwitchOAuth>("twitchApiCallHelper", api), "twitchApiCallHelper", api,
                "twitchConnected", Variable<BoolVariable>("twitchConnected"), "twitchAccountName", Variable<StringVariable>("twitchAccountName"),
                "onLevelChanged", Variable<VoidEvent>("onLevelChanged"));
            return go;
        }

        /// The global leaderboard: entries sent to, and monthly scores read from, the GraphQL service of Leaderboard/LeaderboardApi.
        static GameObject Leaderboard()
        {
            var go = Template("GlobalLeaderboard");
            // The component is added with no fields. Link sets newLeaderboardApi afterwards.
            go.Add<GlobalLeaderboard>();
            return go;
        }

        /// Steam's stats (counters) and achievements (events), made once and shared by SteamStatsAchievements and SteamAchievementBindings, as assets would be.
        public static readonly Dictionary<string, ScriptableObject> SteamAtoms =
            Enum.GetNames(typeof(SteamStats)).Select(n => (ScriptableObject)Variable<IntVariable>(n))
                .Concat(Enum.GetNames(typeof(Achievement)).Select(n => (ScriptableObject)Variable<VoidEvent>(n))).ToDictionary(a => a.name);

        /// The in-game debug console: it removes itself at start unless GlobalRef.HasDebugConsole is on.
        static GameObject DebugConsole()
        {
            var go = Template("DebugLogManager");
            go.Add<CanvasGroup>();
            // The console manager and its commands sit on one inactive root with a CanvasGroup.
            go.Add<DebugLogManager>();
            go.Add<DebugConsoleCommands>();
            return go;
        }

        /// <summary>
        /// Makes a new instance whose name is the key that SteamAtoms uses. A stat and an
        /// achievement with the same name would clash when ToDictionary builds that dictionary.
        /// </summary>
        static T Variable<T>(string name) where T : ScriptableObject
        {
            var v = ScriptableObject.CreateInstance<T>();
            v.name = name;
            return v;
        }
    }
}

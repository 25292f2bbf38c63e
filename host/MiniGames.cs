// The minigame prefabs (Prefabs/MiniGames/<class>): each a canvas with its header (give-up key and timer), prompts, keys and words.
using System.Collections.Generic;
using System.Linq;
using Core.MiniGame;
using I2.Loc;
using MB_Scripts;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;
using K = UnityEngine.InputSystem.Key;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Builds each minigame prefab and registers it under "Prefabs/MiniGames/" plus the root
        /// object's name. The load path therefore comes from the name passed to MiniGameRoot, not
        /// from the builder method's name. For example, Atole's root "MiniGameAtole" becomes
        /// "Prefabs/MiniGames/MiniGameAtole".
        /// </summary>
        static void BuildMiniGames()
        {
            // The builders are method groups converted to Func<GameObject> and run in array order.
            // A builder that is left out of this array is never called, so its prefab is never
            // registered.
            foreach (var build in new System.Func<GameObject>[] { Atole, BBQ, Beer, Bibimbap, CSD, Dango, Donburi, DoughMartabak, IceShaver, Jiggae,
                Martabak, MoonCake, Takoyaki, Tamale, TangYuan, Tempura, TerangBulan })
            {
                var go = build();
                // The path is read from go.name after the builder returns, so renaming a root in
                // its builder changes the path it loads from.
                Resources.Register("Prefabs/MiniGames/" + go.name, go);
            }
        }

        /// A minigame's root: inactive, with the header that gives up on delete and shows the time left.
        static GameObject MiniGameRoot(string name)
        {
            // Template returns an inactive root. The Canvas and the header are added while nothing
            // on it is awake yet.
            var go = Template(name);
            go.Add<Canvas>();
            var header = Go("header", go.transform);
            // Build.Add fills fields by name. backButton receives the ButtonKeyObject made by Key
            // (bound to Delete), and timerFill receives the RectTransform of an empty child.
            // SetField throws MissingFieldException when a name matches no field, backing field or
            // writable property on the type or its base types.
            header.Add<MiniGameHeaderUI>("backButton", Key(header.transform, "give up", K.Delete), "timerFill", Rect(header.transform, "time left"));
            return go;
        }

        /// <summary>
        /// Sprites resolve by name under Sprites/MiniGames/. For example, S("Beer") loads
        /// "Sprites/MiniGames/Beer", and the result is whatever Resources.Load returns for that
        /// path.
        /// </summary>
        static Sprite S(string name) => Resources.Load<Sprite>("Sprites/MiniGames/" + name);
        /// <summary>
        /// A LocalizedString that carries only its term.
        /// </summary>
        static LocalizedString L(string term) => new LocalizedString { mTerm = term };
        /// <summary>
        /// The term is "" rather than the default null, so Text still adds an I2 Localize
        /// component. The prompt starts with empty text.
        /// </summary>
        static TMPro.TextMeshProUGUI Prompt(Transform parent) => Text(parent, "prompt", "", "");
        /// <summary>
        /// Makes a child holding a SpriteState over its own Image. The order of the sprite names
        /// becomes the order of the state's sprites.
        /// </summary>
        static SpriteState State(Transform parent, string name, params string[] sprites)
        {
            var go = Go(name, parent);
            // The sprites go in as a Sprite[]. Build.Fit copies them into a new list if the
            // sprites field is an IList type and not an array.
            return go.Add<SpriteState>("image", go.Add<Image>(), "sprites", sprites.Select(S).ToArray());
        }
        /// Shown only once the minigame picks it.
        static SpriteState Hidden(SpriteState state) { state.gameObject.SetActive(false); return state; }

        /// <summary>
        /// Two steps, choose and stir, sit under the root. The flavor words, the atole sprites and
        /// the two atole states line up by index: chocolate is 0 and vanilla is 1.
        /// </summary>
        static GameObject Atole()
        {
            var go = MiniGameRoot("MiniGameAtole");
            // The third argument false makes both step objects start inactive, so neither step
            // shows until something activates it.
            var choose = Go("choose", go.transform, false);
            var stir = Go("stir", go.transform, false);
            // Each flavor word's raw text is its name in backticks, such as "`chocolate`", with
            // term MiniGame/Flavor1 or MiniGame/Flavor2 by tuple position.
            var flavors = new[] { ("chocolate", "MiniGame/Flavor1"), ("vanilla", "MiniGame/Flavor2") }.Select(f => Words(choose.transform, f.Item1, $"`{f.Item1}`", f.Item2)).ToArray();
            var spoon = Img(stir.transform, "spoon");
            // The steps and prompts arrays are index-matched: choose pairs with ChooseFlavor and
            // stir with Stir. Both atole states and the cup state start hidden. The spoon has two
            // target transforms, left and right, and jumpPower is 20.
            go.Add<MiniGameAtole>("steps", new[] { choose, stir }, "prompts", new[] { L("MiniGame/ChooseFlavor"), L("MiniGame/Stir") }, "flavorChoices", flavors,
                "atoleSprites", new[] { S("AtoleChocolate"), S("AtoleVanilla") }, "atoleImage", Img(go.transform, "atole"),
                "atoles", new[] { Hidden(State(stir.transform, "chocolate atole", "Chocolate", "ChocolateStirLeft", "ChocolateStirRight")), Hidden(State(stir.transform, "vanilla atole", "Vanilla", "VanillaStirLeft", "VanillaStirRight")) },
                "cupImage", Hidden(State(stir.transform, "cup", "ChocolateCup", "VanillaCup")), "bashFill", Rect(stir.transform, "stirred"),
                "bashButtons", new[] { Key(stir.transform, "stir left", K.LeftArrow), Key(stir.transform, "stir right", K.RightArrow) }, "spoonImage", spoon,
                "spoonTargetA", Go("left", stir.transform).transform, "spoonTargetB", Go("right", stir.transform).transform, "jumpPower", 20f, "promptText", Prompt(go.transform));
            return go;
        }

        /// <summary>
        /// The first step (take the dirty plate) starts active and the second (pick a plate) starts
        /// inactive. Each step holds its own Enter key.
        /// </summary>
        static GameObject BBQ()
        {
            var go = MiniGameRoot("MiniGameBBQ");
            var one = Go("take the dirty plate", go.transform);
            var two = Go("pick a plate", go.transform, false);
            // The items list holds four sprites in the order CleanPlate, Fork, Knife, DirtyPlate.
            // dirtyPlateIndex 3 is the position of "DirtyPlate" in that list. utensilDisplay has
            // three choice images, browsed with the left and right keys.
            go.Add<MiniGameBBQ>("plate", Img(go.transform, "plate"), "prompts", new[] { L("MiniGame/Grill"), L("MiniGame/Pick") }, "promptText", Prompt(go.transform),
                "stepOne", one, "stepTwo", two, "removePlateAction", Key(one.transform, "take", K.Enter), "placePlateAction", Key(two.transform, "put", K.Enter),
                "rightButton", Key(two.transform, "next", K.RightArrow), "leftButton", Key(two.transform, "previous", K.LeftArrow),
                "utensilDisplay", Enumerable.Range(1, 3).Select(i => Img(two.transform, "choice " + i)).ToArray(),
                "items", new[] { "CleanPlate", "Fork", "Knife", "DirtyPlate" }.Select(n => new Item { sprite = S(n) }).ToList(), "dirtyPlateIndex", 3);
            return go;
        }

        /// Hold the key to pour, release so the settled beer ends inside the target band.
        static GameObject Beer()
        {
            // The "Pour" prompt is a child that no field points to.
            var go = MiniGameRoot("MiniGameBeer");
            // Shows "Pour" until I2 gives the term MiniGame/Fill a translation.
            Text(go.transform, "prompt", "Pour", "MiniGame/Fill");
            // Bars that the game stretches between anchor heights of the glass.
            RectTransform Bar(string name, string sprite) { var bar = Img(go.transform, name); bar.sprite = S(sprite); bar.rectTransform.anchorMin = bar.rectTransform.anchorMax = bar.rectTransform.sizeDelta = Vector2.zero; return bar.rectTransform; }
            // Each Vector2 is a (min, max) pair, for example a target span of 0.15 to 0.25.
            // "Timer" goes through the same name lookup, so it may be a public field, a private
            // field, an auto-property's backing field or a writable property.
            go.Add<MiniGameBeer>("imageFill", Bar("beer", "Beer"), "imageFoam", Bar("foam", "Foam"), "imageFoamBottom", Rect(go.transform, "foam bottom"),
                "imageFoamTop", Rect(go.transform, "foam top"), "rectMinMaxTarget", Bar("target", "BeerTarget"), "actionButton", Key(go.transform, "pour", K.Space),
                "foamRateRange", new Vector2(0.5f, 0.8f), "convertRateRange", new Vector2(0.5f, 0.7f), "convertSpeedRange", new Vector2(1f, 1.5f),
                "targetRange", new Vector2(0.5f, 0.7f), "targetSpanRange", new Vector2(0.15f, 0.25f), "Timer", 8f);
            return go;
        }

        /// Toppings in the shown order, then done (each word calls AddTopping/FinishTopping, wired as in the inspector).
        static GameObject Bibimbap()
        {
            // Five topping words and a done word sit directly under the root. Each word is wired
            // to the game by a persistent listener that passes its index.
            var go = MiniGameRoot("MiniGameBibimbap");
            var toppings = new[] { "Egg", "Carrot", "Spinach", "Sprout", "Beef" };
            // The word at index i gets the term MiniGame/Topping(i+1). For example, "Egg" gets raw
            // text "`egg`" and term MiniGame/Topping1.
            var words = toppings.Select((t, i) => Words(go.transform, t, $"`{t.ToLower()}`", $"MiniGame/Topping{i + 1}")).ToArray();
            var done = Words(go.transform, "done", "`done`", "MiniGame/Done");
            // The four wanted states hold the five toppings at indices 0 to 4. The five bowl
            // states hold Empty, Next, then the toppings, so a topping sits two places later
            // there: Beef is 4 in a wanted state and 6 in a bowl.
            var game = go.Add<MiniGameBibimbap>("targetToppings", Enumerable.Range(1, 4).Select(i => State(go.transform, "wanted " + i, toppings)).ToArray(),
                "orderToppings", Enumerable.Range(1, 5).Select(i => State(go.transform, "bowl " + i, new[] { "Empty", "Next" }.Concat(toppings).ToArray())).ToArray());
            // The listener's argument is the word's index in toppings, so the Beef word calls
            // AddTopping(4). The done word below is wired with no argument.
            for (int i = 0; i < words.Length; i++) words[i].OnTriggered.AddPersistentListener(game, nameof(MiniGameBibimbap.AddTopping), i);
            done.OnTriggered.AddPersistentListener(game, nameof(MiniGameBibimbap.FinishTopping));
            return go;
        }

        /// The sandwich: type the ingredient buttons in the recipe's order.
        static GameObject CSD()
        {
            // One ingredient button is built as a template under "buttons", with placeholder text
            // "`bread`". One layer with an image is built under "sandwich".
            var go = MiniGameRoot("MiniGameCSD");
            var buttons = Go("buttons", go.transform);
            var template = Go("button", buttons.transform);
            template.Add<CSDButton>("image", template.Add<Image>(), "button", Words(template.transform, "ingredient", "`bread`", "Ingredient/Bread"));
            var stack = Go("sandwich", go.transform);
            Img(Go("layer", stack.transform).transform, "layer image");
            // In each recipe only the first and last ingredients are required. For ("Bread",
            // "Cheese", "Egg", "Tomato", "Bread"), indices 0 and 4 are required and 1 to 3 are
            // not. The icon, sprite and both terms are derived from the ingredient's name.
            MiniGameCSD.Ingredients Set(params string[] names) => new MiniGameCSD.Ingredients { list = names.Select((n, i) => new MiniGameCSD.CSDIng
            {
                required = i == 0 || i == names.Length - 1, icon = S(n + "Icon"), sprite = S(n), name = L("Words/Food/" + n), buttonName = L("Ingredient/" + n),
            }).ToList() };
            // Two recipes are given, each five ingredients long, both starting and ending with
            // Bread.
            go.Add<MiniGameCSD>("ingredients", new[] { Set("Bread", "Cheese", "Egg", "Tomato", "Bread"), Set("Bread", "Butter", "Tomato", "Cheese", "Bread") },
                "recipesUI", Text(go.transform, "recipe"), "ingStack", stack.transform, "buttonGroup", buttons.transform);
            return go;
        }

        /// Skewer the three pieces in the shown order (its keys call GoUp/GoDown/Skewer/GoBack, wired as in the inspector).
        static GameObject Dango()
        {
            // Three rows of three pink/white/green states are built under stick, order and pieces.
            // The game reaches them only through those parent transforms.
            var go = MiniGameRoot("MiniGameDango");
            var colors = new[] { "Pink", "White", "Green" };
            var serve = Go("stick", go.transform);
            var onStick = Go("on stick", serve.transform);
            for (int i = 0; i < 3; i++) State(onStick.transform, "piece " + (i + 1), colors);
            var order = Go("order", go.transform);
            for (int i = 0; i < 3; i++) State(order.transform, "wanted " + (i + 1), colors);
            var pieces = Go("pieces", go.transform);
            for (int i = 0; i < 3; i++) State(pieces.transform, "row " + (i + 1), colors);
            // Each key carries the name of the game method it will call. The names are strings, so
            // renaming a method breaks the wiring without any compile error.
            var keys = new[] { ("up", K.UpArrow, "GoUp"), ("down", K.DownArrow, "GoDown"), ("skewer", K.RightArrow, "Skewer"), ("back", K.LeftArrow, "GoBack") }
                .Select(k => (button: Key(go.transform, k.Item1, k.Item2), method: k.Item3)).ToArray();
            // Every stick position shares x = -90. The heights are top 100, middle 0 and bottom
            // -100.
            Transform At(string name, float y) { var t = Go(name, go.transform).transform; t.localPosition = new Vector3(-90, y); return t; }
            var game = go.Add<MiniGameDango>("stickServe", serve.transform, "stickOrder", order.transform, "dangoPieces", pieces.transform,
                "stickPosTop", At("top", 100), "stickPosMid", At("middle", 0), "stickPosBot", At("bottom", -100));
            // The listeners hang on OnKeyReleased, so each action fires when the key comes up, not
            // when it goes down.
            foreach (var (button, method) in keys) button.OnKeyReleased.AddPersistentListener(game, method);
            return go;
        }

        /// Draw the sauce line point to point with the keys F5..F10 (F2..F4 are the debug shortcuts).
        static GameObject Donburi()
        {
            // Each sauce line is a two-state wipe between sprites. Index 0 is null, 1 is
            // SauceToDraw and 2 is Sauce, with a 0.2 second transition.
            var go = MiniGameRoot("MiniGameDonburi");
            var sauce = Go("sauce", go.transform);
            // Every ordered pair of the six points with a ≠ b gets its own line, named "{a}{b}".
            // That makes 6 × 5 = 30 lines, with "12" and "21" as separate objects.
            for (int a = 1; a <= 6; a++)
                for (int b = 1; b <= 6; b++)
                    if (a != b)
                    {
                        var line = Go($"{a}{b}", sauce.transform);
                        line.Add<SpriteStateTransition>("image", line.Add<Image>(), "sprites", new[] { null, S("SauceToDraw"), S("Sauce") },
                            "transitionImage", Img(line.transform, "wipe"), "transitionDuration", 0.2f);
                    }
            // Point i+1 gets key K.F5 + i, so point 1 gets F5 and point 6 gets F5 + 5. sauceCount
            // is 3.
            go.Add<MiniGameDonburi>("donburi", State(go.transform, "bowl", "Donburi", "DonburiSpicy"),
                "actionButtons", Enumerable.Range(0, 6).Select(i => Key(go.transform, "point " + (i + 1), K.F5 + i)).ToArray(), "sauceParent", sauce.transform, "sauceCount", 3);
            return go;
        }

        /// Knead by typing anything that is no word, then press the precook keys in turn.
        static GameObject DoughMartabak()
        {
            // The knead step starts active with its own prompt and an animated dough object. The
            // precook step starts inactive and holds three flip keys.
            var go = MiniGameRoot("MiniGameDoughMartabak");
            var one = Go("knead", go.transform);
            Text(one.transform, "prompt", "Knead", "MiniGame/Fold");
            var dough = Go("dough", one.transform);
            var two = Go("precook", go.transform, false);
            // The flip keys are Left, Up and Right, named "flip 1" to "flip 3" in that order. The
            // martabak state has four sprites, Dough to Dough3. wordBashCount is 8.
            go.Add<MiniGameDoughMartabak>("wordBashCount", 8, "step1Object", one, "step2Object", two,
                "step2PrecookButtons", new[] { K.LeftArrow, K.UpArrow, K.RightArrow }.Select((k, i) => Key(two.transform, "flip " + (i + 1), k)).ToArray(),
                "step1DoughTransform", dough.transform, "step1DoughAnimator", dough.Add<Animator>(), "dough", State(two.transform, "martabak", "Dough", "Dough1", "Dough2", "Dough3"));
            return go;
        }

        static GameObject IceShaver()
        {
            // The ice's RectTransform and Animator are on the same child. anchorMax is 100,
            // moveDuration is 0.1 and shaveCount is 6.
            var go = MiniGameRoot("MiniGameIceShaver");
            Text(go.transform, "prompt", "Shave", "MiniGame/Shave");
            var ice = Go("ice", go.transform);
            go.Add<MiniGameIceShaver>("bashButtons", new[] { Key(go.transform, "shave left", K.LeftArrow), Key(go.transform, "shave right", K.RightArrow) },
                "iceTransform", ice.GetComponent<RectTransform>(), "iceAnimator", ice.Add<Animator>(),
                "anchorMax", 100f, "moveDuration", 0.1f, "shaveCount", 6);
            return go;
        }

        static GameObject Jiggae()
        {
            // All shelf and order states share one seven-sprite list. sauceIndex 2 is the position
            // of "Sauce" in that list, and "Empty" is last at index 6.
            var go = MiniGameRoot("MiniGameJiggae");
            var ingredients = new[] { "Tofu", "Kimchi", "Sauce", "Pork", "Onion", "Mushroom", "Empty" };
            var drop = Go("drop", go.transform);
            // There are five wanted slots and four shelf slots. Only the put-in key (Down) sits
            // under its own "drop" child.
            go.Add<MiniGameJiggae>("orderIngredients", Enumerable.Range(1, 5).Select(i => State(go.transform, "wanted " + i, ingredients)).ToArray(),
                "ingredientDisplay", Enumerable.Range(1, 4).Select(i => State(go.transform, "shelf " + i, ingredients)).ToArray(), "bowl", State(go.transform, "bowl", "Bowl"),
                "rightButton", Key(go.transform, "next", K.RightArrow), "leftButton", Key(go.transform, "previous", K.LeftArrow), "downButton", Key(drop.transform, "put in", K.DownArrow),
                "sauceIndex", 2);
            return go;
        }

        /// Chop each part when the knife passes over the pieces.
        static GameObject Martabak()
        {
            // Martabak has two cutting parts. Chopping builds each one inactive.
            var go = MiniGameRoot("MiniGameMartabak");
            Text(go.transform, "prompt", "Chop", "MiniGame/Chop");
            go.Add<MiniGameMartabak>("stepChoppings", new[] { Chopping(go.transform, "cut 1"), Chopping(go.transform, "cut 2") });
            return go;
        }

        static MiniGameChoppingPart Chopping(Transform parent, string name)
        {
            // The part starts inactive. Its track is 100 wide and 400 high.
            var go = Go(name, parent, false);
            // The knife's track (y -200..200): a piece is cut while the knife's middle is on it (±40).
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 400);
            // Three pieces sit at y = -120, 0 and 120, each 80 high, so piece 1 covers -160 to
            // -80. All three lie inside the ±200 track. Each piece has a Whole sprite and a Sliced
            // sprite.
            var slices = Enumerable.Range(0, 3).Select(i =>
            {
                var s = State(go.transform, "piece " + (i + 1), "Whole", "Sliced");
                s.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -120 + 120 * i);
                s.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 80);
                return s;
            }).ToArray();
            // The knife is 100 × 40 and is handed to the part as its RectTransform.
            var knife = Img(go.transform, "knife");
            knife.sprite = S("Knife");
            knife.rectTransform.sizeDelta = new Vector2(100, 40);
            // OnChoppingComplete is given a new UnityEvent<bool> instance with no listeners at
            // build time. The chop key is Space.
            return go.Add<MiniGameChoppingPart>("knifeTransform", knife.rectTransform, "slicedSprites", slices, "chopButton", Key(go.transform, "chop", K.Space),
                "OnChoppingComplete", new UnityEngine.Events.UnityEvent<bool>());
        }

        /// Pick the place of the mold that makes the shown moon cake; the molds are shuffled over the places
        /// (each place's word calls SelectMold, wired as in the inspector).
        static GameObject MoonCake()
        {
            // The place words left, middle and right call SelectMold with 0, 1 and 2. Those
            // indices also line up with the three mold images.
            var go = MiniGameRoot("MiniGameMoonCake");
            var molds = new[] { "Flower", "Rabbit", "Moon" };
            var words = new[] { "left", "middle", "right" }.Select((m, i) => Words(go.transform, "mold " + (i + 1), $"`{m}`", $"MiniGame/Mold{i + 1}")).ToArray();
            // Each TargetMold pairs the cake sprite "MoonCake" + name with the mold sprite "Mold"
            // + name, in the order Flower, Rabbit, Moon.
            var game = go.Add<MiniGameMoonCake>("molds", molds.Select(m => new MiniGameMoonCake.TargetMold { target = S("MoonCake" + m), mold = S("Mold" + m) }).ToArray(),
                "mainImage", Img(go.transform, "moon cake"), "moldsImage", molds.Select((m, i) => Img(go.transform, "mold image " + (i + 1))).ToArray());
            for (int i = 0; i < words.Length; i++) words[i].OnTriggered.AddPersistentListener(game, nameof(MiniGameMoonCake.SelectMold), i);
            return go;
        }

        /// One key per ball: every ball turns once before any turns again.
        static GameObject Takoyaki()
        {
            // One ball template holds a four-sprite state and a turn key with no key assigned
            // (K.None).
            var go = MiniGameRoot("MiniGameTakoyaki");
            var balls = Go("balls", go.transform);
            var ball = Go("ball", balls.transform); // the template sits in the row it fills
            State(ball.transform, "takoyaki", "Batter", "HalfCooked", "Cooked", "Done");
            Key(ball.transform, "turn", K.None);
            // stepSprites lists the same four sprites in the same order as the template's state.
            // keys gives F5 to F8, one per ball, to match takoyakiCount 4.
            go.Add<MiniGameTakoyaki>("takoyakiTemplate", ball, "takoyakiParent", balls.transform, "stepSprites", new[] { S("Batter"), S("HalfCooked"), S("Cooked"), S("Done") }.ToList(),
                "keys", new[] { K.F5, K.F6, K.F7, K.F8 }, "takoyakiCount", 4);
            return go;
        }

        /// Press the wrapping keys in order.
        static GameObject Tamale()
        {
            // The tamale state has four sprites from Husk to Wrapped. The three fold keys are
            // Left, Up and Right, in order.
            var go = MiniGameRoot("MiniGameTamale");
            go.Add<MiniGameTamale>("tamale", State(go.transform, "tamale", "Husk", "Masa", "Filling", "Wrapped"),
                "buttons", new[] { K.LeftArrow, K.UpArrow, K.RightArrow }.Select((k, i) => Key(go.transform, "fold " + (i + 1), k)).ToArray());
            return go;
        }

        /// Drop as many balls in each bowl as its outline shows.
        static GameObject TangYuan()
        {
            // Three bowls of five outline images sit under one panel. The three ball objects start
            // inactive and hold only an Image.
            var go = MiniGameRoot("MiniGameTangYuan");
            var panel = Go("panel", go.transform);
            // Each bowl gets five images named "<side> outline 1" to "<side> outline 5", all using
            // the TangYuanOutline sprite.
            Transform Bowl(string name)
            {
                var bowl = Go(name + " bowl", panel.transform);
                for (int i = 0; i < 5; i++) Img(bowl.transform, $"{name} outline {i + 1}").sprite = S("TangYuanOutline");
                return bowl.transform;
            }
            GameObject Ball(string name) { var b = Go(name + " ball", go.transform, false); b.Add<Image>(); return b; }
            go.Add<MiniGameTangYuan>("left", Ball("left"), "mid", Ball("middle"), "right", Ball("right"),
                "leftButton", Key(go.transform, "drop left", K.LeftArrow), "midButton", Key(go.transform, "drop middle", K.DownArrow), "rightButton", Key(go.transform, "drop right", K.RightArrow),
                "panelTransform", panel.transform, "leftTransform", Bowl("left"), "midTransform", Bowl("middle"), "rightTransform", Bowl("right"));
            return go;
        }

        /// Serve the ordered pieces with the digit keys.
        static GameObject Tempura()
        {
            // Three rows are built: order, fryer and plate. Each holds one template child for the
            // game to use.
            var go = MiniGameRoot("MiniGameTempura");
            // Hands back both the row's parent (through out) and its single template piece. Only
            // the fryer row's template gets a serve key, with K.None.
            GameObject Row(string name, out Transform parent, bool withKey)
            {
                parent = Go(name, go.transform).transform;
                var t = Go(name + " piece", parent);
                Img(t.transform, name + " tempura");
                if (withKey) Key(t.transform, "serve", K.None);
                return t;
            }
            var order = Row("order", out var orderParent, false);
            var available = Row("fryer", out var availableParent, true);
            // The serve template sits under "plate", and serveTempurasParent is read back from
            // that parent.
            var serve = Go("serve piece", Go("plate", go.transform).transform);
            serve.Add<Image>();
            // tempuraPieceCount 3 matches the three sprites Shrimp, Squid and Pumpkin.
            go.Add<MiniGameTempura>("tempuraPieceCount", 3, "tempuraSprites", new[] { S("Shrimp"), S("Squid"), S("Pumpkin") }.ToList(),
                "orderTempurasParent", orderParent, "availableTempurasParent", availableParent, "serveTempurasParent", serve.transform.parent,
                "orderTempuraTemplate", order, "availableTempuraTemplate", available, "serveTempurasTemplate", serve);
            return go;
        }

        /// Choose a topping (each word calls ChooseTopping, wired as in the inspector), then chop.
        static GameObject TerangBulan()
        {
            // One topping step holds three words. It is followed by a single chopping part that
            // starts inactive.
            var go = MiniGameRoot("MiniGameTerangBulan");
            var step = Go("toppings", go.transform);
            var toppings = new[] { "Chocolate", "Cheese", "Peanut" };
            var words = toppings.Select((t, i) => Words(step.transform, t, $"`{t.ToLower()}`", $"MiniGame/TerangBulanTopping{i + 1}")).ToArray();
            // The two prompts are index-matched with the choose step and the chop step. The terang
            // bulan state's sprites are named after the three toppings, in word order.
            var game = go.Add<MiniGameTerangBulan>("promptText", Prompt(go.transform), "step1", step, "stepChoppings", new[] { Chopping(go.transform, "cut 1") },
                "prompts", new[] { L("MiniGame/Choose"), L("MiniGame/Chop") }.ToList(), "terangBulan", State(go.transform, "terang bulan", toppings));
            // Each word calls ChooseTopping with its index: Chocolate is 0, Cheese is 1 and Peanut
            // is 2.
            for (int i = 0; i < words.Length; i++) words[i].OnTriggered.AddPersistentListener(game, nameof(MiniGameTerangBulan.ChooseTopping), i);
            return go;
        }
    }
}

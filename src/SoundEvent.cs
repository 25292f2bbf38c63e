/// <summary>
/// Groups sound paths as static string fields nested first by kind (BGM, SFX, Ambience) and then by
/// context, so a caller writes SoundEvent.SFX.UI.OpenUI and gets "UI/OpenUI". Each value has the
/// form "Context/Name", or "Narrative/Emote/Name" for emotes, and the kind itself never appears in
/// the string. The nested structs only act as name scopes and carry no instance data. The fields
/// are static but not readonly, so an assignment anywhere changes the path that every later reader
/// sees.
/// </summary>
public static class SoundEvent
{
    /// <summary>
    /// Background music paths; because the kind is not part of the value, a string such as
    /// "Narrative/Noir" is told apart from an effect only by the field it was read from.
    /// </summary>
    public struct BGM
    {
        /// <summary>
        /// Story music; several names come as a plain and a Memory pair, such as Lorenzo with
        /// LorenzoMemory, Seo with SeoMemory, Mina with MinaMemory and Isabella with
        /// IsabellaMemory.
        /// </summary>
        public struct Narrative
        {
            public static string Dramatic = "Narrative/Dramatic";
            public static string Noir = "Narrative/Noir";
            public static string Action = "Narrative/Action";
            public static string Playful = "Narrative/Playful";
            public static string Sorrow = "Narrative/Sorrow";
            public static string Mischief = "Narrative/Mischief";
            public static string Revelation = "Narrative/Revelation";
            public static string Tony = "Narrative/Tony";
            public static string Suspicious = "Narrative/Suspicious";
            /// <summary>
            /// Shares its field name with Gameplay.RestaurantChinese below, but this value begins
            /// with "Narrative/" rather than "Gameplay/", so the two fields hold different strings.
            /// </summary>
            public static string RestaurantChinese = "Narrative/RestaurantChinese";
            public static string MemoryMachine = "Narrative/MemoryMachine";
            public static string Isabella = "Narrative/Isabella";
            public static string Luis = "Narrative/Luis";
            public static string MingSad = "Narrative/MingSad";
            public static string Sofia = "Narrative/Sofia";
            public static string LorenzoMemory = "Narrative/LorenzoMemory";
            public static string LuisAltar = "Narrative/LuisAltar";
            public static string SeoMemory = "Narrative/SeoMemory";
            public static string Marco = "Narrative/Marco";
            public static string SofiaIntense = "Narrative/SofiaIntense";
            public static string Lorenzo = "Narrative/Lorenzo";
            public static string Seo = "Narrative/Seo";
            /// <summary>
            /// Narrative.Upgrade and UI.Upgrade share a field name but differ in value:
            /// "Narrative/Upgrade" against "UI/Upgrade".
            /// </summary>
            public static string Upgrade = "Narrative/Upgrade";
            public static string Ming = "Narrative/Ming";
            public static string Ayane = "Narrative/Ayane";
            public static string IsabellaMemory = "Narrative/IsabellaMemory";
            public static string MinaMemory = "Narrative/MinaMemory";
            public static string Mina = "Narrative/Mina";
            public static string Ayu = "Narrative/Ayu";
        }
        /// <summary>
        /// Only two menu tracks; both values start with "UI/", the same prefix SFX.UI uses, so the
        /// prefix alone does not show whether a path is music or an effect.
        /// </summary>
        public struct UI
        {
            public static string MainMenu = "UI/MainMenu";
            public static string Upgrade = "UI/Upgrade";
        }
        /// <summary>
        /// Gameplay music with one entry for each of six cuisines; RestaurantChinese is the only
        /// one that also has a Narrative counterpart.
        /// </summary>
        public struct Gameplay
        {
            public static string RestaurantJapanese = "Gameplay/RestaurantJapanese";
            public static string RestaurantSouthKorean = "Gameplay/RestaurantSouthKorean";
            public static string RestaurantIndonesian = "Gameplay/RestaurantIndonesian";
            public static string RestaurantChinese = "Gameplay/RestaurantChinese";
            public static string RestaurantItalian = "Gameplay/RestaurantItalian";
            public static string RestaurantMexican = "Gameplay/RestaurantMexican";
        }
    }

    /// <summary>
    /// Effect paths, split into Narrative, UI and Gameplay like the music above, with an extra
    /// Emote scope nested inside Narrative.
    /// </summary>
    public struct SFX
    {
        public struct Narrative
        {
            public static string RevolverShootout = "Narrative/RevolverShootout";
            public static string ToiletFlushing = "Narrative/ToiletFlushing";
            public static string PaperSigning = "Narrative/PaperSigning";
            public static string PoliceRadio = "Narrative/PoliceRadio";
            public static string PoliceSiren = "Narrative/PoliceSiren";
            public static string ShowItem = "Narrative/ShowItem";
            public static string PackageDrop = "Narrative/PackageDrop";
            public static string DialogueOpen = "Narrative/DialogueOpen";
            public static string Flash = "Narrative/Flash";
            public static string TearPaper = "Narrative/TearPaper";
            public static string HungryGrowl = "Narrative/HungryGrowl";
            public static string Syringe = "Narrative/Syringe";
            public static string LiquidShatter = "Narrative/LiquidShatter";
            public static string Thump = "Narrative/Thump";
            /// <summary>
            /// Holds the same string as Ambience.Narrative.MachineWhirring,
            /// "Narrative/MachineWhirring", so comparing the two values gives true even though they
            /// sit under different kinds.
            /// </summary>
            public static string MachineWhirring = "Narrative/MachineWhirring";
            public static string DistantExplosion = "Narrative/DistantExplosion";
            public static string Gunshot = "Narrative/Gunshot";
            public static string FurnitureCrash = "Narrative/FurnitureCrash";
            public static string BabyCrying = "Narrative/BabyCrying";
            public static string Confetti = "Narrative/Confetti";
            public static string Phone = "Narrative/Phone";
            public static string Camera = "Narrative/Camera";
            public static string Slap = "Narrative/Slap";
            public static string Slurp = "Narrative/Slurp";
            public static string Cooking = "Narrative/Cooking";
            /// <summary>
            /// Emote paths add a third segment, so Notice resolves to "Narrative/Emote/Notice"
            /// rather than the two-part form used everywhere else in the class.
            /// </summary>
            public struct Emote
            {
                public static string Notice = "Narrative/Emote/Notice";
                public static string Sweat = "Narrative/Emote/Sweat";
                public static string Confused = "Narrative/Emote/Confused";
                public static string Love = "Narrative/Emote/Love";
                public static string Depressed = "Narrative/Emote/Depressed";
                public static string Think = "Narrative/Emote/Think";
                public static string Surprised = "Narrative/Emote/Surprised";
                public static string Angry = "Narrative/Emote/Angry";
                public static string Panic = "Narrative/Emote/Panic";
                public static string Laugh = "Narrative/Emote/Laugh";
                public static string Blushed = "Narrative/Emote/Blushed";
            }
        }
        /// <summary>
        /// Every value starts with "UI/", as in BGM.UI, but none of these names clashes with the
        /// two music entries, so each UI string is unique across the class.
        /// </summary>
        public struct UI
        {
            public static string WordComplete = "UI/WordComplete";
            public static string WordError = "UI/WordError";
            public static string CloseUI = "UI/CloseUI";
            public static string OpenUI = "UI/OpenUI";
            public static string WordTyping = "UI/WordTyping";
            public static string Fail = "UI/Fail";
            public static string Success = "UI/Success";
        }
        /// <summary>
        /// Results use separate fields Win1Star, Win2Star, Win3Star and Lose; nothing here maps a
        /// star count to a field, so choosing one is left to the caller.
        /// </summary>
        public struct Gameplay
        {
            public static string FoodServed = "Gameplay/FoodServed";
            public static string Cashier = "Gameplay/Cashier";
            public static string FoodDelete = "Gameplay/FoodDelete";
            public static string Lose = "Gameplay/Lose";
            public static string Win3Star = "Gameplay/Win3Star";
            public static string FoodWarning = "Gameplay/FoodWarning";
            public static string CustomerHappy = "Gameplay/CustomerHappy";
            public static string PelletGunCocking = "Gameplay/PelletGunCocking";
            public static string FoodBurnt = "Gameplay/FoodBurnt";
            public static string MouseSteal = "Gameplay/MouseSteal";
            public static string CustomerEnter = "Gameplay/CustomerEnter";
            public static string FoodDone = "Gameplay/FoodDone";
            public static string MouseDying = "Gameplay/MouseDying";
            public static string PelletGunShot = "Gameplay/PelletGunShot";
            public static string ScorebarFill = "Gameplay/ScorebarFill";
            public static string FoodJump = "Gameplay/FoodJump";
            public static string RestaurantClosed = "Gameplay/RestaurantClosed";
            public static string MouseSpawn = "Gameplay/MouseSpawn";
            public static string Win1Star = "Gameplay/Win1Star";
            public static string Win2Star = "Gameplay/Win2Star";
            public static string FoodPicked = "Gameplay/FoodPicked";
            public static string CustomerAngry = "Gameplay/CustomerAngry";
            public static string Stir = "Gameplay/Stir";
            public static string DropTangYuan = "Gameplay/DropTangYuan";
            /// <summary>
            /// BeerDispenser_End is an effect here, while its matching BeerDispenser_Begin sits in
            /// Ambience.Gameplay, so the two halves come from different kinds.
            /// </summary>
            public static string BeerDispenser_End = "Gameplay/BeerDispenser_End";
            /// <summary>
            /// Truck_Open and Truck_Close keep the underscore in both the field name and the value,
            /// for example "Gameplay/Truck_Open".
            /// </summary>
            public static string Truck_Open = "Gameplay/Truck_Open";
            public static string SkewerDango = "Gameplay/SkewerDango";
            public static string Truck_Close = "Gameplay/Truck_Close";
            public static string Splash = "Gameplay/Splash";
            public static string Plate = "Gameplay/Plate";
        }
    }

    /// <summary>
    /// Ambience paths, with Narrative and Gameplay scopes only and no UI scope.
    /// </summary>
    public struct Ambience
    {
        /// <summary>
        /// Of all the "Narrative/" values in the class, MachineWhirring is the only one that
        /// appears under two kinds; every other Narrative string is unique.
        /// </summary>
        public struct Narrative
        {
            public static string GunfightCity = "Narrative/GunfightCity";
            public static string GunfightAlley = "Narrative/GunfightAlley";
            public static string MemoryReminiscence = "Narrative/MemoryReminiscence";
            public static string MemoryGlitch = "Narrative/MemoryGlitch";
            public static string Clinic = "Narrative/Clinic";
            public static string MachineWhirring = "Narrative/MachineWhirring";
            public static string Sewer = "Narrative/Sewer";
            public static string ElectricSparks = "Narrative/ElectricSparks";
            public static string Hill = "Narrative/Hill";
        }
        /// <summary>
        /// Values start with "Gameplay/" like the gameplay music and effects, yet no name here
        /// repeats one from BGM.Gameplay or SFX.Gameplay, so no two Gameplay strings in the class
        /// collide.
        /// </summary>
        public struct Gameplay
        {
            public static string Oven = "Gameplay/Oven";
            public static string CoffeeMachine = "Gameplay/CoffeeMachine";
            public static string RestaurantAmbience = "Gameplay/RestaurantAmbience";
            public static string Fryer = "Gameplay/Fryer";
            public static string Boiling = "Gameplay/Boiling";
            public static string Microwave = "Gameplay/Microwave";
            public static string BeerDispenser_Begin = "Gameplay/BeerDispenser_Begin";
            public static string Wok = "Gameplay/Wok";
        }
    }
}

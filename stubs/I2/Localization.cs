// Stand-in for I2 Localization (I2.Loc): terms and translations read from Resources/I2Languages.json, Localize components and targets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public enum eTermType { Text, Font, Texture, AudioClip, GameObject, Sprite, Material, Object }

    public class LanguageData
    {
        [JsonProperty("name")] public string Name;
    }

    public class TermData
    {
        [JsonProperty("term")] public string Term;
        [JsonProperty("translations")] public string[] Languages = new string[0];
        public string GetTranslation(int languageIndex) => languageIndex >= 0 && languageIndex < Languages.Length ? Languages[languageIndex] : null;
    }

    // The I2Languages.json format: {"languages": [{"name", "code"}], "terms": [{"term", "type", "translations": [one per language]}]}.
    public class LanguageSourceData
    {
        [JsonProperty("languages")] public List<LanguageData> mLanguages = new List<LanguageData>();
        [JsonProperty("terms")] public List<TermData> mTerms = new List<TermData>();
        [JsonIgnore] public Dictionary<string, TermData> mDictionary = new Dictionary<string, TermData>();

        /// <summary>
        /// Only an exact name matches here. I2's own lookup can also match a language that differs
        /// only by region.
        /// </summary>
        public int GetLanguageIndex(string language) => mLanguages.FindIndex(l => l.Name == language);
        public void UpdateDictionary() { mDictionary.Clear(); foreach (var t in mTerms) mDictionary[t.Term] = t; }
        public static string GetCategoryFromFullTerm(string fullTerm)
        {
            int i = fullTerm.LastIndexOfAny(new[] { '/', '\\' });
            return i < 0 ? "Default" : fullTerm.Substring(0, i);
        }
    }

    public static class LocalizationManager
    {
        public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();
        public static event Action OnLocalizeEvent;
        static readonly List<ILocalizeTargetDescriptor> targets = new List<ILocalizeTargetDescriptor>();
        static bool initialized;
        static string currentLanguage;

        public static void InitializeIfNeeded()
        {
            if (initialized) return;
            initialized = true;
            var asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null) return;
            var source = JsonConvert.DeserializeObject<LanguageSourceData>(asset.text);
            source.UpdateDictionary();
            Sources.Add(source);
        }

        static bool IsSupported(string language) => !string.IsNullOrEmpty(language) && Sources.Any(s => s.GetLanguageIndex(language) >= 0);

        // Starts as the language saved in PlayerPrefs ("I2 Language"), else the first language; setting a known language re-localizes everything.
        public static string CurrentLanguage
        {
            get
            {
                InitializeIfNeeded();
                if (currentLanguage == null)
                {
                    var saved = PlayerPrefs.GetString("I2 Language", "");
                    currentLanguage = IsSupported(saved) ? saved : Sources.FirstOrDefault()?.mLanguages.FirstOrDefault()?.Name ?? "";
                }
                return currentLanguage;
            }
            set
            {
                if (!IsSupported(value) || value == CurrentLanguage) return;
                currentLanguage = value;
                PlayerPrefs.SetString("I2 Language", value);
                LocalizeAll();
            }
        }

        public static bool TryGetTranslation(string term, out string translation)
        {
            translation = null;
            if (string.IsNullOrEmpty(term)) return false;
            var language = CurrentLanguage;
            foreach (var s in Sources)
                if (s.mDictionary.TryGetValue(term, out var data))
                {
                    translation = data.GetTranslation(s.GetLanguageIndex(language));
                    if (!string.IsNullOrEmpty(translation)) return true;
                }
            translation = null;
            return false;
        }

        public static string GetTranslation(string term) => TryGetTranslation(term, out var t) ? t : null;

        public static void LocalizeAll()
        {
            foreach (var l in UnityEngine.Object.FindObjectsOfType<Localize>()) l.OnLocalize(true);
            OnLocalizeEvent?.Invoke();
        }

        public static void RegisterTarget(ILocalizeTargetDescriptor desc)
        {
            if (targets.Any(t => t.Name == desc.Name)) return;
            targets.Add(desc);
            targets.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        }

        /// A new start reads the language from PlayerPrefs again.
        internal static void Reset() => currentLanguage = null;

        internal static ILocalizeTarget FindTarget(Localize cmp) =>
            targets.FirstOrDefault(d => d.CanLocalize(cmp))?.CreateTarget(cmp) ?? TextPropertyTarget.Create(cmp);
    }

    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;
        public static implicit operator string(LocalizedString s) => s.ToString();
        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }

    // Localizes its GameObject through the first registered target that fits, else any component's "text" property.
    public class Localize : MonoBehaviour
    {
        public string mTerm;
        [NonSerialized] string finalTerm;
        [NonSerialized] ILocalizeTarget target;

        public string Term { get => mTerm; set => SetTerm(value); }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            finalTerm = null;
            OnLocalize(true);
        }

        void OnEnable() => OnLocalize();

        public void OnLocalize(bool Force = false)
        {
            if (!Force && !isActiveAndEnabled) return;
            target ??= LocalizationManager.FindTarget(this);
            if (target == null) return;
            if (string.IsNullOrEmpty(mTerm) && finalTerm == null) target.GetFinalTerms(this, mTerm, null, out finalTerm, out _);
            target.DoLocalize(this, LocalizationManager.GetTranslation(string.IsNullOrEmpty(mTerm) ? finalTerm : mTerm), null);
        }
    }

    public abstract class ILocalizeTarget
    {
        public virtual eTermType GetPrimaryTermType(Localize cmp) => eTermType.Text;
        public virtual eTermType GetSecondaryTermType(Localize cmp) => eTermType.Text;
        public virtual bool CanUseSecondaryTerm() => false;
        public virtual bool AllowMainTermToBeRTL() => false;
        public virtual bool AllowSecondTermToBeRTL() => false;
        public abstract void GetFinalTerms(Localize cmp, string Main, string Secondary, out string primaryTerm, out string secondaryTerm);
        public abstract void DoLocalize(Localize cmp, string mainTranslation, string secondaryTranslation);
    }

    public abstract class LocalizeTarget<T> : ILocalizeTarget where T : UnityEngine.Object
    {
        public T mTarget;
    }

    public abstract class ILocalizeTargetDescriptor
    {
        public string Name;
        public int Priority;
        public abstract bool CanLocalize(Localize cmp);
        public abstract ILocalizeTarget CreateTarget(Localize cmp);
    }

    public class LocalizeTargetDesc_Type<T, G> : ILocalizeTargetDescriptor where T : Component where G : LocalizeTarget<T>, new()
    {
        public override bool CanLocalize(Localize cmp) => cmp.GetComponent<T>() != null;
        public override ILocalizeTarget CreateTarget(Localize cmp) => new G { mTarget = cmp.GetComponent<T>() };
    }

    // Fallback target: the first component with a settable string "text" property (UI and TMP texts).
    sealed class TextPropertyTarget : ILocalizeTarget
    {
        Component component;
        PropertyInfo property;

        internal static TextPropertyTarget Create(Localize cmp)
        {
            foreach (var c in cmp.GetComponents<Component>())
                if (c.GetType().GetProperty("text", typeof(string)) is PropertyInfo p && p.CanWrite)
                    return new TextPropertyTarget { component = c, property = p };
            return null;
        }

        public override void GetFinalTerms(Localize cmp, string Main, string Secondary, out string primaryTerm, out string secondaryTerm)
        { primaryTerm = (string)property.GetValue(component); secondaryTerm = null; }

        public override void DoLocalize(Localize cmp, string mainTranslation, string secondaryTranslation)
        { if (mainTranslation != null) property.SetValue(component, mainTranslation); }
    }
}

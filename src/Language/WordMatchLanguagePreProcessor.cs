/*
 * Extension methods that rewrite a WordMatch tree for the current or a given language, with the
 * language SOs held by GlobalRef as keys. Chinese sequences get spaces between their parts,
 * Japanese goes through JapaneseLanguage's split-and-expand path, and the five Latin-script
 * languages rebuild their plain text through LatinLanguage. Korean and any language not listed
 * pass through unchanged.
 */
using System.Linq;
using WordMatch;

namespace Language
{
    public static class WordMatchLanguagePreProcessor
    {
        public static WordMatchBase PreProcessWordMatch(this WordMatchBase wordMatch)
        {
            return PreProcessWordMatch(wordMatch, GlobalRef.I.currentLanguage);
        }

        public static WordMatchBase PreProcessWordMatch(this WordMatchBase wordMatch, LanguageSO lang)
        {
            // Languages are compared against GlobalRef's instances, so a language asset that is
            // not one of those falls through to the unchanged return.
            if (lang == GlobalRef.I.chineseLanguage)
            {
                return PreProcessChinese(wordMatch);
            }
            if (lang == GlobalRef.I.japaneseLanguage)
            {
                return PreProcessJapanese(wordMatch);
            }
            if (lang == GlobalRef.I.koreanLanguage)
            {
                return PreProcessKorean(wordMatch);
            }
            if (lang == GlobalRef.I.frenchLanguage)
            {
                return PreProcessLatin(wordMatch);
            }
            if (lang == GlobalRef.I.germanLanguage)
            {
                return PreProcessLatin(wordMatch);
            }
            if (lang == GlobalRef.I.spanishLanguage)
            {
                return PreProcessLatin(wordMatch);
            }
            if (lang == GlobalRef.I.portugueseLanguage)
            {
                return PreProcessLatin(wordMatch);
            }
            if (lang == GlobalRef.I.italianLanguage)
            {
                return PreProcessLatin(wordMatch);
            }
            return wordMatch;
        }

        public static WordMatchBase PreProcessChinese(WordMatchBase wordMatch)
        {
            // Only a sequence gains spacers; a single part is returned unchanged.
            if (wordMatch is WordMatchSequence seq)
            {
                // Add spaces between all parts.
                return new WordMatchSequence(seq.parts.InsertInBetween(WordMatchChoice.UnskippableSpace));
            }
            return wordMatch;
        }

        public static WordMatchBase PreProcessJapanese(WordMatchBase wordMatch)
        {
            return SingletonSO<JapaneseLanguage>.I.JapaneseHintedToWordMatch(wordMatch);
        }

        public static WordMatchBase PreProcessKorean(WordMatchBase wordMatch)
        {
            return wordMatch;
        }

        public static WordMatchBase PreProcessLatin(WordMatchBase wordMatch)
        {
            // Only plain text is re-parsed; choices and sequences are rebuilt by recursing into
            // their items.
            if (wordMatch is WordMatchSimple s)
            {
                return SingletonSO<LatinLanguage>.I.LatinToWordMatch(s.value);
            }
            if (wordMatch is WordMatchChoice c)
            {
                return WordMatchUtil.MaybeChoice(c.choices.Select(item => PreProcessLatin(item)));
            }
            if (wordMatch is WordMatchSequence seq)
            {
                return WordMatchUtil.MaybeSequence(seq.parts.Select(item => PreProcessLatin(item)));
            }
            if (wordMatch is WordMatchRef r)
            {
                // A reference is replaced by the processed target, so the result no longer
                // contains the reference node.
                return PreProcessLatin(r.reference);
            }
            return wordMatch;
        }
    }
}

/*
 * Parses JSON into a WordMatch tree. Arrays alternate between choice and sequence at each nesting
 * level, starting with a choice at the top. Strings become literal text, or a WordMatchRef when
 * they are prefixed with '#'. Only reading is supported.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WordMatch {
    public class WordMatchJsonConverter : JsonConverter<WordMatchBase> {
        /// <summary>
        /// Every WordMatchRef built by this converter receives this function to look up its key.
        /// </summary>
        public Func<string, WordMatchBase> refResolver;
        public WordMatchJsonConverter(Func<string, WordMatchBase> refResolver) {
            this.refResolver = refResolver;
        }
        public override WordMatchBase ReadJson(JsonReader reader, Type objectType, WordMatchBase existingValue, bool hasExistingValue, JsonSerializer serializer) {
            var jToken = JToken.Load(reader);
            return MaybeChoice(jToken);
        }

        WordMatchBase MaybeRef(JToken jToken) {
            var text = jToken.Value<string>();
            // Example: "#greeting" becomes a reference to the key "greeting", while "greeting"
            // becomes a literal.
            if (text.StartsWith("#")) {
                text = text.Substring(1);
                return new WordMatchRef(text, refResolver);
            } else {
                return new WordMatchSimple(text);
            }
        }

        WordMatchBase MaybeChoice(JToken jToken) {
            if (jToken is JArray jArray) {
                // An empty array gives the shared empty match. A single-element array is unwrapped
                // without adding a level. At the top, ["a","b"] is a choice of a and b, while
                // [["a","b"]] is a sequence of a and b.
                if (jArray.Count == 0) {
                    return WordMatchEmpty.Default;
                } else if (jArray.Count == 1) {
                    return MaybeSequence(jArray[0]);
                } else {
                    return new WordMatchChoice(jArray.Select(jChildToken => MaybeSequence(jChildToken)));
                }
            } else {
                return MaybeRef(jToken);
            }
        }
        WordMatchBase MaybeSequence(JToken jToken) {
            // Mirrors MaybeChoice with the roles swapped, so each nesting level flips between
            // sequence and choice.
            if (jToken is JArray jArray) {
                if (jArray.Count == 0) {
                    return WordMatchEmpty.Default;
                } else if (jArray.Count == 1) {
                    return MaybeChoice(jArray[0]);
                } else {
                    return new WordMatchSequence(jArray.Select(jChildToken => MaybeChoice(jChildToken)));
                }
            } else {
                return MaybeRef(jToken);
            }
        }

        public override void WriteJson(JsonWriter writer, WordMatchBase value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }
    }
}

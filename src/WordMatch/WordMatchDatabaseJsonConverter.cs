using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WordMatch
{
    public class WordMatchDatabaseJsonConverter : JsonConverter<WordMatchDatabase>
    {
        public override WordMatchDatabase ReadJson(JsonReader reader, System.Type objectType, WordMatchDatabase existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            WordMatchDatabase database = new WordMatchDatabase();
            // The resolver captures database and looks keys up only when called, so it sees entries
            // only after dict has been assigned below. It is added to the caller's serializer.
            serializer.Converters.Add(new WordMatchJsonConverter(key => database.GetWordMatch(key)));
            database.dict = jObject.ToObject<Dictionary<string, WordMatchBase>>(serializer);
            return database;
        }

        public override void WriteJson(JsonWriter writer, WordMatchDatabase value, JsonSerializer serializer)
        {
            // Reading only; writing a database back to JSON is not supported.
            throw new System.NotSupportedException();
        }
    }
}

// Stand-in for ink's SimpleJson.Writer (Ink.Runtime.SimpleJson): a streaming JSON writer.
using System.IO;
using Newtonsoft.Json;

namespace Ink.Runtime.SimpleJson
{
    /// <summary>
    /// Writes only strings, ints and bools, whereas ink's writer also writes floats and takes
    /// nested content as callbacks.
    /// </summary>
    public class Writer
    {
        readonly StringWriter sw = new StringWriter();
        readonly JsonTextWriter w;

        public Writer() { w = new JsonTextWriter(sw); }

        public void WriteObjectStart() => w.WriteStartObject();
        public void WriteObjectEnd() => w.WriteEndObject();
        public void WriteArrayStart() => w.WriteStartArray();
        public void WriteArrayEnd() => w.WriteEndArray();
        public void Write(string s) => w.WriteValue(s);
        public void Write(int i) => w.WriteValue(i);
        public void Write(bool b) => w.WriteValue(b);

        public void WriteProperty(string name, string value)
        {
            w.WritePropertyName(name);
            w.WriteValue(value);
        }

        public void WriteProperty(string name, bool value)
        {
            w.WritePropertyName(name);
            w.WriteValue(value);
        }

        public override string ToString()
        {
            w.Flush();
            return sw.ToString();
        }
    }
}

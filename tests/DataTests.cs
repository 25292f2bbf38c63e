/*
 * Loads every JSON asset under the resources root as the type its "$type" names, and fails on any
 * warning or error logged along the way. Host.Prefabs.Build runs first, and each file must both
 * resolve to a type and load as non-null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// The game's data in src/Resources, loaded as the game loads it.
    public class DataTests : EngineTest
    {
        [Fact]
        public void EveryAssetLoadsIntoItsTypeWithNoMissingReference()
        {
            var warnings = new List<string>();
            // Any message that is not LogType.Log is kept, so warnings, errors and logged
            // exceptions all fail the test at the end.
            Application.LogCallback log = (text, stack, type) => { if (type != LogType.Log) warnings.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                Host.Prefabs.Build();
                foreach (var file in Directory.GetFiles(Resources.Root, "*.json", SearchOption.AllDirectories))
                {
                    // [..^5] drops ".json", so a file at Levels/Level1_1.json gives the load path
                    // Levels/Level1_1.
                    var path = Path.GetRelativePath(Resources.Root, file).Replace('\\', '/')[..^5];
                    // "$type" is read only when the root is a JSON object; an array root, or an
                    // object without "$type", loads as a TextAsset.
                    var typeName = JToken.Parse(File.ReadAllText(file)) is JObject json ? (string)json["$type"] : null;
                    // The type is matched by full or simple name across all loaded assemblies, and
                    // the first match wins.
                    var type = typeName == null ? typeof(TextAsset) : System.AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
                    Assert.True(type != null, path);
                    Assert.True(Resources.Load(path, type) != null, path);
                }
            }
            finally { Application.logMessageReceived -= log; }
            // The handler is removed in finally before this check, so it never outlives the test,
            // even when a load throws.
            Assert.Empty(warnings);
        }
    }
}

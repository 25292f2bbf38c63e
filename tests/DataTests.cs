using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.LevelManagement;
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
            Application.LogCallback log = (text, stack, type) => { if (type != LogType.Log) warnings.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                Host.Prefabs.Build();
                foreach (var file in Directory.GetFiles(Resources.Root, "*.json", SearchOption.AllDirectories))
                {
                    var path = Path.GetRelativePath(Resources.Root, file).Replace('\\', '/')[..^5];
                    var typeName = JToken.Parse(File.ReadAllText(file)) is JObject json ? (string)json["$type"] : null;
                    var type = typeName == null ? typeof(TextAsset) : System.AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
                    Assert.True(type != null, path);
                    Assert.True(Resources.Load(path, type) != null, path);
                }
            }
            finally { Application.logMessageReceived -= log; }
            Assert.Empty(warnings);
        }

        [Fact]
        public void ALevelsWavesGoalsAndRecipesComeOutOfTheData()
        {
            var levels = Level.GetLevels().ToList();
            Assert.Contains(levels, l => l.sideQuest != null);
            var level = levels.First(l => !l.isEndless && l.waves.Count > 0);
            level.SetupWave();
            Assert.NotEmpty(level.waveData);
            Assert.True(level.MaxGoal > level.GetMinGoal() && level.GetMinGoal() > 0);
            var dishes = level.levelType.recipe.finalNodes.ToList();
            Assert.NotEmpty(dishes);
            Assert.All(dishes, d => Assert.True(d.GetInputP().IsConnected, d.name));
        }
    }
}

/*
 * Boots the game twice in the same data folder. The first boot records a winning result on the
 * first progression of the first chapter and saves it. The second boot runs two frames and
 * captures everything TextPrinter prints. The test then checks the title screen's texts, that the
 * user name survived, and that the reloaded progression still reports a winning best.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void BootRunsTheHooksLoadsTheSaveAndPrintsTheTitleScreen()
        {
            GameHost.Boot(DataDir);
            var first = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[0].progressions[0];
            // A result at MaxGoal with the win flag set is what the second boot must read back as
            // the current best winning.
            first.SetTempResult(first.MaxGoal, true, 1);
            SingletonSO<SavingManager>.I.Save();
            var user = SingletonSO<SavingManager>.I.UserName;

            GameHost.Boot(DataDir);
            var printed = new List<string>();
            var output = TextPrinter.Output;
            // Printed lines go into the local list; the finally block restores the previous output
            // even if a step throws, so later output prints normally.
            TextPrinter.Output = printed.Add;
            try { EngineLoop.Step(2); TextPrinter.PrintChanged(); }
            finally { TextPrinter.Output = output; }
            Assert.Contains("title: Typing Restaurant", printed);
            Assert.Contains("start: Start", printed);
            Assert.Contains("version: " + Application.version, printed);
            Assert.Equal(user, SingletonSO<SavingManager>.I.UserName);
            Assert.True(SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[0].progressions[0].IsCurrentBestWinning());
        }
    }
}

/*
 * Runs the program's Main end to end on a script fed through standard input, with standard output
 * captured. It then checks the printed lines for the start screen, the first level, a plate and a
 * nonzero sales figure.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Tests
{
    public class HostTests : EngineTest
    {
        /// The README's example run: the host's start, driven by typed input, serves the first customer.
        [Fact]
        public void AScriptedRunGoesFromTheMenuIntoTheFirstLevelCooksAndServes()
        {
            // Plain lines are typed words, angle-bracket lines are keys or waits in seconds, and
            // slash lines are console commands.
            const string script = "start\n<wait 1>\nsettings\n<wait 1>\ntutorial\n<escape>\n<wait 1>\nplay\n<wait 1>\n<enter>\n<wait 1>\nopening day\n<wait 1>\n<enter>\n<wait 3>\nskip\n<wait 3>\n" +
                "/changeItemWord meat meat\n/changeItemWord grill grill\n/changeItemWord bun bun\n/changeItemWord potato potato\n/changeItemWord fryer fryer\n" +
                "meat\n<wait 5>\nbun\n<wait 2>\ngrill\n<wait 3>\npotato\n<wait 4>\nfryer\n<wait 3>\n/changeCustomerWord regular guest\nguest\n<wait 8>\ncash\n<wait 2>\n";
            var output = new StringWriter();
            // The original streams are restored in finally, even when Main throws, so that later
            // tests do not read this script or write into this StringWriter.
            var (stdin, stdout) = (Console.In, Console.Out);
            Environment.SetEnvironmentVariable("GAME_DEBUG_CONSOLE", "1");
            try
            {
                Console.SetIn(new StringReader(script));
                Console.SetOut(output);
                // Main must return exit code 0 when given --fast and the test's data directory.
                Assert.Equal(0, Program.Main(new[] { "--fast", "--data", DataDir }));
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                Environment.SetEnvironmentVariable("GAME_DEBUG_CONSOLE", null);
            }
            // Trimming removes any '\r' and padding, so the exact matches below such as "start:
            // Start" still hold.
            var lines = output.ToString().Split('\n').Select(l => l.Trim()).ToList();
            Assert.Contains("start: Start", lines);
            Assert.Contains("level: Level 1-1", lines);
            Assert.Contains(lines, l => l.StartsWith("plate: ["));
            // "sales: 0" is excluded, so at least one customer must have paid.
            Assert.Contains(lines, l => l.StartsWith("sales: ") && l != "sales: 0");
        }
    }
}

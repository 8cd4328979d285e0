/*
 * Runs the built setup with command-line switches on a fresh machine and checks its exit code, the
 * log it writes and the help page it leaves in the machine's temp folder.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace SSRSeqDlgs.Tests
{
    public class CommandLineTests
    {
        [Theory]
        [InlineData("/BOGUS:", "THE ARGUMENT IS INVALID")]
        [InlineData("/GRO:", "Feature GRO or Agent always coexist with feature console")]
        public void RefusedSwitchEndsSetupBeforeAnyPage(string badSwitch, string reason)
        {
            Machine m = new Machine();
            Assert.Equal(1602, m.Run(badSwitch, "/S:"));
            Assert.Contains("ERROR: " + reason, m.Log);
            // No log line from the silent page shows that the refused switch stops setup before
            // any page is reached.
            Assert.DoesNotContain("Silent page", m.Log);
        }

        [Fact]
        public void HelpIsWrittenToTempAndNamed()
        {
            Machine m = new Machine();
            Assert.Equal(0, m.Run("/?"));
            string page = Regex.Match(m.Output, @"Help: (.*)").Groups[1].Value.Trim();
            Assert.EndsWith("HtmlHelp.htm", page);
            Assert.Contains("ADDLOCAL=all", File.ReadAllText(Path.Combine(m.Temp, "HtmlHelp.htm")));
        }
    }
}

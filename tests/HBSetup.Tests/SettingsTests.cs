/*
 * Round-trips Settings through a file: after an unrelated earlier load, loading what save wrote
 * must give back exactly the saved values and assignments.
 */
using System;
using System.IO;
using Xunit;

namespace HBSetup.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LoadGivesBackWhatSaveWroteSkippingOtherLinesAndReplacingAnEarlierLoad()
        {
            string file = Path.GetTempFileName();
            // Loaded first so the second load must replace these entries, not add to them.
            File.WriteAllLines(file, new[] { @"@HKEY_CURRENT_USER\Software\HButton\Old:String=x", "#40C9=9" });
            Settings loaded = new Settings();
            loaded.load(file);

            Settings saved = new Settings();
            saved.regvalues.Add(new[] { @"HKEY_CURRENT_USER\Software\HButton\Mode", "DWord", "3" });
            saved.regvalues.Add(new[] { @"HKEY_CURRENT_USER\Software\HButton\Label", "String", "a=b=c" });
            saved.assignment.Add(new[] { "40C1", "2" });
            saved.save(file);
            // The comment and plain lines must be skipped, and the value a=b=c checks that the
            // value keeps every later equals sign.
            File.AppendAllText(file, Environment.NewLine + "; a comment" + Environment.NewLine + "plain text" + Environment.NewLine);
            loaded.load(file);
            File.Delete(file);

            Assert.Equal(saved.regvalues, loaded.regvalues);
            Assert.Equal(saved.assignment, loaded.assignment);
        }
    }
}

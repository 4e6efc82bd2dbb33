/*
 * Runs the export and import jobs end to end on Mono's registry by pressing the window's buttons
 * through Dialogs.Press, then checks the written file or the registry. The static constructor
 * points Mono's registry at a temporary folder before any test runs. Each instance's constructor
 * clears the HButton key, the Keys tree and the file, then plants a Stale value so a test can see
 * whether old settings survive. Dispose repeats the cleanup afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace HBSetup.Tests
{
    /// <summary>
    /// The jobs through the program's window, on Mono's registry: HKCU\Software\HButton is set up and
    /// removed here, and HKLM lives in a temporary folder.
    /// </summary>
    public class JobTests : IDisposable
    {
        const string Keys = @"Software\Microsoft\Shell\Keys";
        /// <summary>
        /// A fresh name per instance, and xUnit builds a new instance for each test.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg");

        static JobTests()
        {
            // Set here, before any test touches Registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "hbsetup-tests-registry"));
        }

        public JobTests()
        {
            // Clears leftovers from an aborted run. DeleteSubKeyTree with false and File.Delete
            // both tolerate a missing target.
            Dispose();
            Registry.CurrentUser.CreateSubKey(@"Software\HButton").SetValue("Stale", "old");
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\HButton", false);
            Registry.LocalMachine.DeleteSubKeyTree(Keys, false);
            File.Delete(file);
        }

        // Mono lowercases key names, so names and lines are compared without case.
        static string[] Sorted(params string[] lines)
        {
            return lines.Select(l => l.ToLowerInvariant()).OrderBy(l => l, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void ExportWritesEachValueAndEachButtonThatPointsAtAnHButtonShortcut()
        {
            RegistryKey hb = Registry.CurrentUser.CreateSubKey(@"Software\HButton");
            hb.SetValue("Mode", 3, RegistryValueKind.DWord);
            hb.CreateSubKey("Button2").SetValue("Action", "Camera", RegistryValueKind.String);
            // Quoted and unquoted HButtonN.lnk targets, expected back as 40C1=2 and 40C2=5, plus
            // two targets that are not such shortcuts and must be left out.
            string[][] keys = { new[] { "40C1", @"""\Windows\Start Menu\Programs\HButton\HButton2.lnk""" },
                new[] { "40C2", @"\Windows\Start Menu\Programs\HButton\HButton5.lnk" },
                new[] { "40C3", @"\Windows\calc.exe" }, new[] { "40C4", @"\Windows\HButton.exe" } };
            foreach (string[] key in keys)
            {
                Registry.LocalMachine.CreateSubKey(Keys + "\\" + key[0]).SetValue("Default", key[1]);
            }

            Assert.Equal("Settings saved successfully", Dialogs.Press("Export", file));
            // Stale appears too, because export writes every value under the key, not only the
            // ones this test set.
            Assert.Equal(Sorted(@"@HKEY_CURRENT_USER\Software\HButton\Stale:String=old",
                @"@HKEY_CURRENT_USER\Software\HButton\Mode:DWord=3",
                @"@HKEY_CURRENT_USER\Software\HButton\Button2\Action:String=Camera",
                "#40C1=2", "#40C2=5"), Sorted(File.ReadAllLines(file)));
        }

        [Fact]
        public void ImportReplacesTheSettingsWithTheFilesDWordAndStringValuesAndAssignsTheButtons()
        {
            File.WriteAllLines(file, new[] {
                @"@HKEY_CURRENT_USER\Software\HButton\Mode:DWord=7",
                @"@HKEY_CURRENT_USER\Software\HButton\Button2\Action:String=Camera",
                @"@HKEY_CURRENT_USER\Software\HButton\Blob:Binary=01",
                @"@HKEY_LOCAL_MACHINE\Software\HButton\Other:String=no",
                "#40C1=2", "#40C2=5" });

            Assert.Equal("Settings loaded successfully", Dialogs.Press("Import", file));
            RegistryKey hb = Registry.CurrentUser.OpenSubKey(@"Software\HButton");
            // Only Mode remains: Stale was removed, the Binary value skipped and the
            // HKEY_LOCAL_MACHINE line ignored.
            Assert.Equal(Sorted("Mode"), Sorted(hb.GetValueNames()));
            Assert.Equal(7, hb.GetValue("Mode"));
            Assert.Equal(Sorted("Button2"), Sorted(hb.GetSubKeyNames()));
            Assert.Equal("Camera", hb.OpenSubKey("Button2").GetValue("Action"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\HButton"));
            foreach (string[] button in new[] { new[] { "40C1", "2" }, new[] { "40C2", "5" } })
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(Keys + "\\" + button[0]);
                // Each assignment N comes back as a quoted path to HButtonN.lnk, with Flags set to
                // 0.
                Assert.Equal(@"""\Windows\Start Menu\Programs\HButton\HButton" + button[1] + @".lnk""", key.GetValue("Default"));
                Assert.Equal(0, key.GetValue("Flags"));
            }
        }

        [Fact]
        public void ImportOfAMalformedLineShowsTheErrorAndLeavesTheRegistryAsItWas()
        {
            File.WriteAllLines(file, new[] { @"@HKEY_CURRENT_USER\Software\HButton\Broken", "#40C1=2" });

            // A line with neither colon nor equals sign fails the import, and the asserts below
            // show that nothing was written, not even the later button line.
            Assert.StartsWith("Error: ", Dialogs.Press("Import", file));
            Assert.Equal("old", Registry.CurrentUser.OpenSubKey(@"Software\HButton").GetValue("Stale"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Keys + @"\40C1"));
        }
    }
}

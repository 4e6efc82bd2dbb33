/*
 * Copies the per-user HButton registry settings and any hardware button assignments that point at
 * HButton shortcuts to a text config file, and writes them back from one. Export walks
 * HKCU\Software\HButton recursively into the shared Settings lists, then scans HKLM Shell\Keys for
 * Default values holding the HButton\HButton prefix, then saves the file. Import loads the file,
 * deletes and rebuilds the user subtree, then rewrites each assignment key with a shortcut path
 * built from the Programs folder. Load clears both lists, but the export path only appends to
 * them.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text;
using System.Runtime.InteropServices;

namespace HBSetup
{
    class Export
    {
            /// <summary>
            /// Shared by export and import; created once per Export instance.
            /// </summary>
            Settings settings;

        /// <summary>
        /// Folder id passed to SHGetSpecialFolderPath to get the Start menu Programs folder.
        /// </summary>
        private const int SPECIAL_PROGRAMS = 2;
        private const string HButtonProgramsDir = @"\HButton";

        public Export()
        {
            settings = new Settings();

        }

        /// <summary>
        /// Windows CE shell call; fCreate 0 asks only for the path, not for the folder to be
        /// created.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SHGetSpecialFolderPath")]
        internal static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, int fCreate);

        public void exportAll()
        {
            SaveFileDialog d = new SaveFileDialog();
            d.Filter = "cfg files (*.cfg)|*.cfg";
            d.FilterIndex = 0;
            d.FileName = "HButton.cfg";
            DialogResult r = d.ShowDialog();
            if (r == DialogResult.OK)
            {
                try
                {
                    LoadSettings();
                    LoadHWAssigment();
                    settings.save(d.FileName);
                    MessageBox.Show("Settings saved successfully");        
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error: " + e.Message);
                }
            }
        }

        private void LoadSettings()
        {
            // CreateSubKey opens the key or creates it empty, so a missing HButton key exports no
            // values rather than throwing.
            LoadSettings(Registry.CurrentUser.CreateSubKey("Software\\HButton"));
        }

        private void LoadSettings(RegistryKey regkey)
        {
            String[] valuenames = regkey.GetValueNames();
            for (int i = 0; i < valuenames.Length; i++)
            {
                RegistryValueKind rvk = regkey.GetValueKind(valuenames[i]);
                // Stored as {full key path, kind name, value text}, e.g.
                // {"HKEY_CURRENT_USER\Software\HButton\Delay", "DWord", "5"}. Kinds other than
                // DWord and String are still written to the file but are ignored on import.
                string[] val = { regkey.ToString() + "\\" + valuenames[i], rvk.ToString(), regkey.GetValue(valuenames[i]).ToString() };
                settings.regvalues.Add(val);
            }

            String[] keynames = regkey.GetSubKeyNames();
            for (int i = 0; i < keynames.Length; i++)
            {
                // Depth-first recursion; each call closes its own key once its children are done.
                LoadSettings(regkey.CreateSubKey(keynames[i]));
            }
            regkey.Close();
        }

        public void LoadHWAssigment()
        {
            RegistryKey r = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Shell\\Keys");
            String[] s = r.GetSubKeyNames();
            for (int i = 0; i < s.Length; i++)
            {
                // A shortcut path without ".lnk" after the HButton\HButton prefix makes Substring
                // throw; that button is skipped rather than aborting the export.
                try
                {
                    String key = s[i];
                    RegistryKey subkey = r.OpenSubKey(key);
                    String value = "";
                    object val = subkey.GetValue("Default");
                    subkey.Close();
                    // A non-string Default makes the cast throw, and the catch below skips that
                    // button.
                    if (val != null) value = (String)val;
                    if (value.IndexOf("HButton\\HButton") > -1)
                    {
                        // Example: "\Windows\Start Menu\Programs\HButton\HButton3.lnk" gives from
                        // just past the prefix and to at ".lnk", so v is "3".
                        int from = value.IndexOf("HButton\\HButton") + "HButton\\HButton".Length;
                        int to = value.IndexOf(".lnk", from);
                        String v = value.Substring(from, to - from);
                        settings.assignment.Add(new String[] {key, v});
                    }
                }
                catch (Exception)
                {
                }
            }
            r.Close();
        }

        public void importAll()
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "cfg files (*.cfg)|*.cfg";
            d.FilterIndex = 0;

            DialogResult r = d.ShowDialog();
            if (r == DialogResult.OK)
            {
                try
                {
                    settings.load(d.FileName);
                    // Values are restored before assignments; an exception in either stops the
                    // rest and is reported by the catch below.
                    SaveSettings();
                    SaveHWAssigment();
                    MessageBox.Show("Settings loaded successfully");
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error: " + e.Message);
                }
            }
        }

        private void SaveSettings()
        {
            try
            {
                // The whole subtree is removed first so values absent from the file do not
                // survive; a missing key just throws and is ignored.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\HButton");
            }
            catch (Exception)
            {
            }

            for (int i = 0; i < settings.regvalues.Count; i++)
            {
                string[] s = settings.regvalues[i];
                // Only entries under HKEY_CURRENT_USER are restored; any other path is skipped.
                if (s[0].StartsWith("HKEY_CURRENT_USER\\"))
                {
                    // Example: "HKEY_CURRENT_USER\Software\HButton\Delay" becomes key
                    // "Software\HButton" and value name "Delay". s[0] is rewritten in place, so
                    // the list entry no longer holds the full path afterwards.
                    s[0] = s[0].Substring("HKEY_CURRENT_USER\\".Length);
                    String valuename = s[0].Substring(s[0].LastIndexOf('\\') + 1);
                    s[0] = s[0].Substring(0, s[0].LastIndexOf('\\'));
                    RegistryKey rk = Registry.CurrentUser.CreateSubKey(s[0]);
                    if (s[1] == "DWord")
                    {
                        // A non-numeric value text makes Convert throw and aborts the import.
                        rk.SetValue(valuename, Convert.ToInt32(s[2]), RegistryValueKind.DWord);
                    }
                    else if (s[1] == "String")
                    {
                        rk.SetValue(valuename, s[2], RegistryValueKind.String);
                    }
                    rk.Close();
                }
            }
        }

        public void SaveHWAssigment()
        {
            for (int i = 0; i < settings.assignment.Count; i++)
            {
                string[] s = settings.assignment[i];
                RegistryKey rk = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\Shell\\Keys\\" + s[0]);

                String programsdir = @"\windows\start menu\Programs";

                StringBuilder sb = new StringBuilder(256, 256);
                SHGetSpecialFolderPath(IntPtr.Zero, sb, SPECIAL_PROGRAMS, 0);
                if (sb != null)
                {
                    programsdir = sb.ToString();
                }

                // For s[1] = "3" this ends in \HButton\HButton3.lnk, the same pattern
                // LoadHWAssigment parses on export.
                programsdir = programsdir + HButtonProgramsDir + @"\HButton" + s[1] + @".lnk";

                // The path is stored in quotes; an existing key for the same button is
                // overwritten.
                rk.SetValue("Default", "\"" + programsdir + "\"");
                rk.SetValue("Flags", 0);
                rk.Close();
            }
        }


    }
}

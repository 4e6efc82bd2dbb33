/*
 * Holds the exported registry values and button assignments as string arrays and converts them to
 * and from a line-based text file. Value lines have the form "@path:kind=value" and assignment
 * lines the form "#key=suffix". Load clears both lists before parsing, and lines starting with any
 * other character are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;


namespace HBSetup
{
    public class Settings
    {
        /// <summary>
        /// Each entry is {key path\value name, kind name, value text}.
        /// </summary>
        public List<String[]> regvalues = new List<string[]>();
        /// <summary>
        /// Each entry is {Shell\Keys subkey name, shortcut number suffix}.
        /// </summary>
        public List<String[]> assignment = new List<string[]>();

        public void save(String filename)
        {
            FileInfo fi = new FileInfo(filename); 
            // CreateText replaces any existing file.
            StreamWriter sw = fi.CreateText();


            for (int i = 0; i < regvalues.Count; i++)
            {
                string[] content = regvalues[i];
                sw.WriteLine("@" + content[0] + ":" + content[1] + "=" + content[2]);
            }

            for (int i = 0; i < assignment.Count; i++)
            {
                string[] content = assignment[i];
                sw.WriteLine("#" + content[0] + "=" + content[1]);
            }

            sw.Close();
            
        }


        public void load(String filename)
        {
            regvalues.Clear();
            assignment.Clear();

            FileInfo fi = new FileInfo(filename);
            StreamReader sr = fi.OpenText();


            try
            {
                String input;
                while ((input = sr.ReadLine()) != null)
                {
                    if (input.Length == 0)
                    {
                        continue;
                    }
                    if (input[0] == '@') //registry value
                    {
                        // Splits at the first ':' and the first '='. Example:
                        // "@HKEY_CURRENT_USER\Software\HButton\Delay:DWord=5" gives {path,
                        // "DWord", "5"}; the third part takes the rest of the line, so it may
                        // contain '='. A line lacking either separator makes Substring throw.
                        int from = input.IndexOf(':');
                        int to = input.IndexOf('=');

                        string[] arr = { input.Substring(1, from - 1), input.Substring(from + 1, to - from - 1), input.Substring(to + 1) };
                        regvalues.Add(arr);
                    }
                    if (input[0] == '#') // assigment
                    {
                        // Example: "#K=3" gives {"K", "3"}; a line without '=' throws.
                        int from = input.IndexOf('=');
                        string[] arr = { input.Substring(1, from - 1), input.Substring(from + 1) };
                        assignment.Add(arr);

                    }
                }
            }
            finally
            {
                // Runs even when a malformed line throws, so the file is closed before the
                // exception reaches the caller.
                sr.Close();
            }
        }
    }
}

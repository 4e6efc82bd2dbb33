/*
 * Builds a small fixed-size window with two buttons, where each click creates a fresh Export and
 * runs either its export or its import job.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HBSetup
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "HBSetup";
            form.ClientSize = new Size(200, 90);

            Button export = new Button();
            export.Text = "Export";
            export.SetBounds(10, 10, 180, 30);
            // A new Export per click: it gathers into one Settings object and never clears it.
            export.Click += delegate { new Export().exportAll(); };

            Button import = new Button();
            import.Text = "Import";
            import.SetBounds(10, 50, 180, 30);
            import.Click += delegate { new Export().importAll(); };

            form.Controls.Add(export);
            form.Controls.Add(import);
            // Blocks until the window closes, so Main returns only then; this is what lets a
            // caller run the entry point and wait on it.
            Application.Run(form);
        }
    }
}

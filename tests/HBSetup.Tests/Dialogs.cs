using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace HBSetup.Tests
{
    /// <summary>
    /// Starts the program as a user does, presses one of its buttons, answers the real file dialog under
    /// Mono, closes the message box that follows and then the window.
    /// </summary>
    static class Dialogs
    {
        static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Returns the message box's text; should the job not end within ten seconds, every form is closed.</summary>
        public static string Press(string button, string fileName)
        {
            string message = null;
            bool pressed = false;
            DateTime end = DateTime.Now.AddSeconds(10);
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in new ArrayList(Application.OpenForms))
                {
                    if (DateTime.Now > end)
                    {
                        form.Close();
                    }
                    else if (MessageText.DeclaringType.IsInstanceOfType(form))
                    {
                        message = (string)MessageText.GetValue(form);
                        form.Close();
                    }
                    else if (form.Text == "HBSetup" && !pressed)
                    {
                        pressed = true;
                        form.BeginInvoke(new MethodInvoker(form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick));
                    }
                    else if (form.Text == "HBSetup" && message != null)
                    {
                        form.Close();
                    }
                    else if (form.Visible && form.AcceptButton != null)
                    {
                        // The file name box; the other plain ComboBox is the filter list.
                        form.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                        form.BeginInvoke(new MethodInvoker(form.AcceptButton.PerformClick));
                    }
                }
            };
            timer.Start();
            typeof(Export).Assembly.EntryPoint.Invoke(null, null);
            timer.Dispose();
            return message;
        }
    }
}

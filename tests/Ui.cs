using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WinDemoProgram;
using Xunit;

// The tests share one desktop and one registry key, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinDemoProgram.Tests
{
    /// <summary>
    /// Drives Form1 as Main creates it: shown, with its controls found by name.
    /// </summary>
    static class Ui
    {
        public const string RegistryKey = @"Software\SautinSoft\HTML-to-RTF Pro DLL .Net";

        public static Form1 Open()
        {
            Form1 form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(this Form1 form, string name) where T : Control
        {
            return (T)form.Controls[name];
        }

        public static string Status(this Form1 form)
        {
            return form.Get<Label>("msg").Text;
        }

        /// <summary>
        /// Clicks Convert and pumps messages until the worker, which reports through Invoke, ends.
        /// </summary>
        public static void Convert(this Form1 form, string input, string output)
        {
            form.Get<TextBox>("textBox1").Text = input;
            form.Get<TextBox>("textBox2").Text = output;
            form.Get<Button>("button1").PerformClick();
            WaitForWorker(form);
        }

        public static Thread Worker(this Form1 form)
        {
            return (Thread)typeof(Form1).GetField("newThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void WaitForWorker(Form1 form)
        {
            Thread worker = form.Worker();
            PumpUntil(() => worker == null || !worker.IsAlive);
            Application.DoEvents();
        }

        /// <summary>
        /// Pumps the form's messages until done is true, for at most half a minute.
        /// </summary>
        public static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Points the desktop's opener (stubs/xdg-open, first on PATH) at a fresh record.
        /// </summary>
        public static string OpenerLog()
        {
            string log = Path.Combine(NewFolder(), "opened.log");
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", log);
            return log;
        }

        /// <summary>
        /// The targets that the opener has recorded; it runs without being waited for.
        /// </summary>
        public static string[] Opened(string log)
        {
            PumpUntil(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n"));
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        // The folders of the last run are removed at the start of the next.
        private static readonly string root = Path.Combine(Path.GetTempPath(), "windemo-tests");

        static Ui()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            // An exception in a handler fails the test instead of waiting in Mono's error dialog.
            Application.ThreadException += (sender, e) => { throw e.Exception; };
            // Controls refuse other threads, as they do under a debugger.
            Control.CheckForIllegalCrossThreadCalls = true;
        }

        /// <summary>
        /// Clicks a button that shows a file dialog, types fileName into the dialog (unless null),
        /// confirms it and then any message box that it raises. Returns the name that the dialog
        /// offered.
        /// </summary>
        public static string AnswerFileDialog(Button button, string fileName)
        {
            string offered = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Mono's dialogs and message boxes are forms of their own; the newest is on top.
                Form top = Application.OpenForms.Cast<Form>().Last();
                if (top.GetType().Name == "DialogForm" && offered == null)
                {
                    ComboBox name = top.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList);
                    offered = name.Text;
                    if (fileName != null)
                        name.Text = fileName;
                }
                else if (!top.GetType().Name.Contains("MessageBox"))
                    return;
                // The click runs after this tick, since a box that it raises needs ticks of its own.
                Button ok = top.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save" || b.Text == "OK");
                top.BeginInvoke((Action)ok.PerformClick);
            };
            timer.Start();
            button.PerformClick();
            timer.Stop();
            return offered;
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void StorePaths(string htmlPath, string rtfPath)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey))
            {
                key.SetValue("HTML path", htmlPath);
                key.SetValue("RTF path", rtfPath);
            }
        }

        public static void ForgetPaths()
        {
            Registry.CurrentUser.DeleteSubKeyTree(RegistryKey, false);
        }
    }
}

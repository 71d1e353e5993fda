using System;
using System.IO;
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
            while (worker != null && worker.IsAlive)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "windemo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void ForgetPaths()
        {
            Registry.CurrentUser.DeleteSubKeyTree(RegistryKey, false);
        }
    }
}

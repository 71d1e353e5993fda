/*
 * Tests of the Convert button that drive a shown Form1 through the Ui helpers, each in a fresh
 * temporary folder. Ui.Convert fills the input and output boxes, clicks Convert and pumps messages
 * until the worker thread ends, so the checks that follow see the finished state. After that the
 * tests read the status label, the progress bar, the written files and the record of targets
 * handed to the desktop opener. OpenerLog is called before the form is opened, so only this test's
 * open requests land in the fresh record.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace WinDemoProgram.Tests
{
    public class ConvertTests
    {
        [Fact]
        public void ConvertRefusesAnEmptyBoxOrAMissingFile()
        {
            string dir = Ui.NewFolder();
            string page = Path.Combine(dir, "page.html"), output = Path.Combine(dir, "page.rtf");
            using (Form1 form = Ui.Open())
            {
                // The checks run in this order: empty input box, then empty output box, then a
                // missing input file, each with its own status message.
                form.Convert("", output);
                Assert.Equal("Input HTML file path!", form.Status());
                form.Convert(page, "");
                Assert.Equal("Input RTF file path!", form.Status());
                form.Convert(page, output);
                Assert.Equal("File page.html doesn't exist!", form.Status());
                // No worker thread is started for a refused conversion, and the folder stays empty
                // afterwards.
                Assert.Null(form.Worker());
            }
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void ConvertWritesThePageInTheChosenPageSizeAndEncodingAndOpensIt()
        {
            string dir = Ui.NewFolder();
            string page = Path.Combine(dir, "page.html"), output = Path.Combine(dir, "page.rtf");
            // The page is stored as windows-1251 bytes, so it converts correctly only if the
            // encoding chosen in the combo box reaches the converter.
            File.WriteAllBytes(page, Encoding.GetEncoding("windows-1251").GetBytes(
                "<html><head><title>Title</title></head><body><p><b>Привет</b>, мир</p></body></html>"));
            string log = Ui.OpenerLog();
            using (Form1 form = Ui.Open())
            {
                form.Get<ComboBox>("pagesizeCombo").SelectedItem = "A4";
                form.Get<ComboBox>("encodingCombo").SelectedItem = "windows-1251";
                form.Convert(page, output);

                Assert.Equal("Done!", form.Status());
                // A single page gives a progress bar whose maximum and final value are both 1.
                Assert.Equal(1, form.Get<ProgressBar>("bar1").Value);
                Assert.Equal(1, form.Get<ProgressBar>("bar1").Maximum);
                string rtf = File.ReadAllText(output);
                Assert.StartsWith(@"{\rtf1", rtf);
                // A4 is 210 by 297 mm: 210 / 25.4 × 1440 = 11905.5 rounds to 11906 twips, and 297
                // / 25.4 × 1440 = 16837.8 rounds to 16838.
                Assert.Contains(@"\paperw11906\paperh16838", rtf);
                Assert.Contains(@"{\b \u1055?\u1088?\u1080?\u1074?\u1077?\u1090?}, \u1084?\u1080?\u1088?\par", rtf);
                // The title sits inside head, which the walk skips.
                Assert.DoesNotContain("Title", rtf);
                Assert.Equal(new[] { output }, Ui.Opened(log));
            }
        }

        [Theory]
        [InlineData("radioButton1", ".rtf", @"{\rtf1")]
        [InlineData("radioButton2", ".doc", @"{\rtf1")]
        [InlineData("radioButton3", ".txt", "Hello\r\nworld\r\n")]
        public void ConvertWritesTheChosenFormatUnderItsExtension(string button, string extension, string start)
        {
            string dir = Ui.NewFolder();
            string page = Path.Combine(dir, "page.html");
            File.WriteAllText(page, "<p>Hello</p><p>world</p>");
            using (Form1 form = Ui.Open())
            {
                form.Get<RadioButton>(button).Checked = true;
                // The output box is given a .out name, and the form rewrites it to the extension
                // of the chosen format before writing.
                form.Convert(page, Path.Combine(dir, "page.out"));
                Assert.Equal(Path.Combine(dir, "page" + extension), form.Get<TextBox>("textBox2").Text);
            }
            // For text, each paragraph is a block that ends its own line: Hello, CRLF, world,
            // CRLF, with no RTF header.
            Assert.StartsWith(start, File.ReadAllText(Path.Combine(dir, "page" + extension)));
        }

        [Fact]
        public void ConvertAllConvertsEveryPageOfTheFolderAndGoesOnPastAFailure()
        {
            string input = Ui.NewFolder(), output = Ui.NewFolder();
            foreach (string name in new[] { "a.htm", "b.html", "c.html" })
                File.WriteAllText(Path.Combine(input, name), "<p>" + name + "</p>");
            // The .txt file is not a page, so the batch counts only the three .htm and .html
            // files.
            File.WriteAllText(Path.Combine(input, "notes.txt"), "not a page");
            // b's output name is taken by a folder, so b fails.
            Directory.CreateDirectory(Path.Combine(output, "b.rtf"));
            string log = Ui.OpenerLog();
            using (Form1 form = Ui.Open())
            {
                form.Get<CheckBox>("all").Checked = true;
                form.Convert(Path.Combine(input, "a.htm"), Path.Combine(output, "result.rtf"));

                // a and c succeed while b fails, and the batch still reaches c after the failure.
                Assert.Equal("Done! 2 of 3 file(s) converted successfully.", form.Status());
                Assert.Contains("a.htm", File.ReadAllText(Path.Combine(output, "a.rtf")));
                Assert.Contains("c.html", File.ReadAllText(Path.Combine(output, "c.rtf")));
                // No result.rtf is written; each page gets its own name in the output folder, and
                // b.rtf is still the folder that blocked it.
                Assert.Equal(new[] { "a.rtf", "b.rtf", "c.rtf" },
                    Directory.GetFileSystemEntries(output).Select(Path.GetFileName).OrderBy(n => n));
                // Even so, the batch path typed into the output box is what the opener receives.
                Assert.Equal(new[] { Path.Combine(output, "result.rtf") }, Ui.Opened(log));

                // A bare file name is looked up in the working folder, and so is its folder.
                Environment.CurrentDirectory = input;
                form.Convert("a.htm", Path.Combine(output, "result.rtf"));
                Assert.Equal("Done! 2 of 3 file(s) converted successfully.", form.Status());
            }
        }

        [Fact]
        public void StopEndsABatchBeforeTheRestIsConverted()
        {
            string input = Ui.NewFolder(), output = Ui.NewFolder();
            // Two thousand paragraphs make each page slow enough that Stop can arrive while the
            // batch is still running.
            string page = string.Concat(Enumerable.Repeat("<p>Some <b>text</b> to convert</p>", 2000));
            for (int i = 0; i < 5; i++)
                File.WriteAllText(Path.Combine(input, "page" + i + ".html"), page);
            using (Form1 form = Ui.Open())
            {
                form.Get<CheckBox>("all").Checked = true;
                form.Get<TextBox>("textBox1").Text = Path.Combine(input, "page0.html");
                form.Get<TextBox>("textBox2").Text = Path.Combine(output, "page0.rtf");
                form.Get<Button>("button1").PerformClick();
                // PumpUntil gives up after 30 seconds without failing, and the asserts below then
                // report the problem.
                Ui.PumpUntil(() => form.Status().StartsWith("2 of 5"));
                // The worker has converted the second page and now waits for the form to take its
                // progress report.
                System.Threading.Thread.Sleep(500);
                form.Get<Button>("button2").PerformClick();
                Ui.WaitForWorker(form);

                Assert.Equal("Converting stopped", form.Status());
                // Stopping resets the progress bar to zero.
                Assert.Equal(0, form.Get<ProgressBar>("bar1").Value);
                Assert.False(form.Worker().IsAlive);
                // The page in progress when Stop arrives may still be written, so anywhere from
                // one to four of the five outputs can exist.
                Assert.InRange(Directory.GetFiles(output).Length, 1, 4);
            }
        }
    }
}

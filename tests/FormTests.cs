/*
 * Tests of Form1's start-up state, the format buttons, the browse dialogs and the purchase link,
 * each driving a shown form through the Ui helpers. The input and output paths persist between
 * runs in two registry values under the current user, which StorePaths writes and ForgetPaths
 * deletes, so a test sets that state before it opens a form. The file dialogs are answered by a
 * timer in AnswerFileDialog while the button click blocks, and link targets are read back from the
 * opener record.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WinDemoProgram.Tests
{
    public class FormTests
    {
        [Fact]
        public void StartShowsPlaceholdersDefaultsAndTheStoredPaths()
        {
            // The form reads these stored values at start and puts them in the two path boxes.
            Ui.StorePaths("/docs/in.html", "/docs/out.rtf");
            using (Form1 form = Ui.Open())
            {
                Assert.NotNull(form.Get<PictureBox>("pictureBox1").Image);
                Assert.NotNull(form.Get<PictureBox>("pictureBox2").Image);
                // The form's icon is expected at 16 pixels wide.
                Assert.Equal(16, form.Icon.Width);
                Assert.Equal("Letter", form.Get<ComboBox>("pagesizeCombo").SelectedItem);
                Assert.Equal("Auto-Detect", form.Get<ComboBox>("encodingCombo").SelectedItem);
                Assert.Equal("/docs/in.html", form.Get<TextBox>("textBox1").Text);
                Assert.Equal("/docs/out.rtf", form.Get<TextBox>("textBox2").Text);
            }
            // With the registry key deleted, the boxes start empty.
            Ui.ForgetPaths();
            using (Form1 form = Ui.Open())
            {
                Assert.Equal("", form.Get<TextBox>("textBox1").Text);
                Assert.Equal("", form.Get<TextBox>("textBox2").Text);
            }
        }

        [Fact]
        public void FormatButtonsSetTheOutputExtensionAndLeaveAnEmptyBoxEmpty()
        {
            using (Form1 form = Ui.Open())
            {
                TextBox output = form.Get<TextBox>("textBox2");
                output.Text = "/docs/out.rtf";
                // Each format button replaces only the extension of the output path.
                form.Get<RadioButton>("radioButton2").Checked = true;
                Assert.Equal("/docs/out.doc", output.Text);
                form.Get<RadioButton>("radioButton3").Checked = true;
                Assert.Equal("/docs/out.txt", output.Text);
                form.Get<RadioButton>("radioButton1").Checked = true;
                Assert.Equal("/docs/out.rtf", output.Text);

                output.Text = "";
                // An empty output box gets no extension added.
                form.Get<RadioButton>("radioButton2").Checked = true;
                Assert.Equal("", output.Text);
            }
        }

        [Fact]
        public void ConvertStoresThePathsThatTheNextStartRestores()
        {
            // Deleting the key first means any restored paths can come only from the Convert
            // below.
            Ui.ForgetPaths();
            string dir = Ui.NewFolder();
            string input = Path.Combine(dir, "page.html"), output = Path.Combine(dir, "page.rtf");
            File.WriteAllText(input, "<p>Remembered</p>");
            using (Form1 form = Ui.Open())
                form.Convert(input, output);
            using (Form1 form = Ui.Open())
            {
                Assert.Equal(input, form.Get<TextBox>("textBox1").Text);
                Assert.Equal(output, form.Get<TextBox>("textBox2").Text);
            }
        }

        [Fact]
        public void BrowseForTheInputFillsItAndTheOutputBesideIt()
        {
            string dir = Ui.NewFolder();
            string page = Path.Combine(dir, "page.html");
            File.WriteAllText(page, "<p>Page</p>");
            // The dialog starts in the folder of the stored input.
            Ui.StorePaths(page, "");
            using (Form1 form = Ui.Open())
            {
                Ui.AnswerFileDialog(form.Get<Button>("button5"), page);
                Assert.Equal(page, form.Get<TextBox>("textBox1").Text);
                // Choosing an input also fills the output box with the same folder and name and an
                // .rtf extension.
                Assert.Equal(Path.Combine(dir, "page.rtf"), form.Get<TextBox>("textBox2").Text);
            }
        }

        [Fact]
        public void BrowseForTheOutputStartsAtTheInputsFolderAndName()
        {
            string dir = Ui.NewFolder();
            // With no input, the dialog starts at the stored output path.
            Ui.StorePaths("", dir);
            using (Form1 form = Ui.Open())
            {
                // With an empty input box, the save dialog offers myText as the file name.
                Assert.Equal("myText", Ui.AnswerFileDialog(form.Get<Button>("button6"), null));

                form.Get<TextBox>("textBox1").Text = Path.Combine(dir, "page.html");
                // The offered name is the input's name without its extension, and confirming it
                // puts an .rtf path in the input's folder into the output box.
                Assert.Equal("page", Ui.AnswerFileDialog(form.Get<Button>("button6"), null));
                Assert.Equal(Path.Combine(dir, "page.rtf"), form.Get<TextBox>("textBox2").Text);

                // An input without an extension, or without a folder, still offers its name.
                form.Get<TextBox>("textBox1").Text = Path.Combine(dir, "notes");
                Assert.Equal("notes", Ui.AnswerFileDialog(form.Get<Button>("button6"), null));
                Assert.Equal(Path.Combine(dir, "notes.rtf"), form.Get<TextBox>("textBox2").Text);
                form.Get<TextBox>("textBox1").Text = "page.html";
                // A bare input name with no folder still gives page as the offered name.
                Assert.Equal("page", Ui.AnswerFileDialog(form.Get<Button>("button6"), null));
            }
        }

        [Fact]
        public void PurchaseLinkHandsTheOrderPageToTheOpener()
        {
            string log = Ui.OpenerLog();
            using (Form1 form = Ui.Open())
            {
                LinkLabel link = form.Get<LinkLabel>("linkLabel1");
                // LinkLabel has no public way to click a link, so its protected OnLinkClicked is
                // called through reflection to raise LinkClicked.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                // The opener gets the order page address, and nothing else is opened.
                Assert.Equal(new[] { "http://www.vendor.example/products/html-to-rtf/order.php" }, Ui.Opened(log));
            }
        }
    }
}

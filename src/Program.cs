/*
 * A Windows Forms dialog converts an HTML file, or every .htm* file in that file's folder, to RTF,
 * DOC or plain text with the HtmlToRtf converter. The constructor fills the two path boxes from
 * values kept in the current user's registry. The Convert button checks the boxes, saves them back
 * there and starts ConvertHTML on a worker thread held in newThread. The worker reads the chosen
 * format, page size and encoding, converts, and reports through SetText, SetOutput, BarMax and
 * BarVal, which re-enter the UI thread with Invoke. Stop aborts that thread and posts a reset of
 * the message and progress bar, while the radio buttons and browse buttons keep the output path's
 * extension and folder in step with the input.
 */
using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;

using SautinSoft;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;

namespace WinDemoProgram
{
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Input HTML path; in directory mode only the folder it names is used.
        /// </summary>
        private System.Windows.Forms.TextBox textBox1;
        /// <summary>
        /// Output path; ConvertHTML rewrites its extension to match the chosen format, and in
        /// directory mode only its folder is used.
        /// </summary>
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private int f;
        /// <summary>
        /// Signatures used to re-post BarMax, BarVal, SetText and SetOutput onto the UI thread.
        /// </summary>
        private delegate void SetProgressVal(int val);
        private delegate void SetTextCallback(string text);
        /// <summary>
        /// Paths loaded from the registry; during a directory conversion rtfPath is overwritten
        /// with each computed output path, so afterwards it holds the last one.
        /// </summary>
        private string htmlPath, rtfPath;
        /// <summary>
        /// Worker running ConvertHTML; null until the first Convert click, which Stop relies on.
        /// </summary>
        private Thread newThread = null;
        private System.Windows.Forms.Label msg;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.LinkLabel linkLabel1;
        /// <summary>
        /// When checked, ConvertHTML converts the whole folder of the input file instead of only
        /// that file.
        /// </summary>
        private System.Windows.Forms.CheckBox all;
        private System.Windows.Forms.ProgressBar bar1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.Label encodingL;
        /// <summary>
        /// Its item strings must match the literals compared in ConvertHTML; a selection matching
        /// none of them sets no encoding.
        /// </summary>
        private System.Windows.Forms.ComboBox encodingCombo;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Same rule as encodingCombo: each item must match a literal in ConvertHTML's page-size
        /// chain.
        /// </summary>
        private System.Windows.Forms.ComboBox pagesizeCombo;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            f = 0;
            
            // Loads htmlPath and rtfPath before the boxes are filled; a value missing from the
            // registry comes back null and leaves its box empty.
            OpenFromReg();
            textBox1.Text = htmlPath;
            textBox2.Text = rtfPath;
            // DropDownList limits each box to its listed items, so the strings ConvertHTML
            // compares against are the only possible selections.
            encodingCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            pagesizeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            // Sorted reorders the page sizes alphabetically, and setting Text on a DropDownList
            // then selects the matching item, so Letter and Auto-Detect start selected.
            pagesizeCombo.Sorted = true;
            pagesizeCombo.Text = "Letter";
            encodingCombo.Text = "Auto-Detect";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the designer container; the finalizer path leaves
            // managed objects alone.
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.msg = new System.Windows.Forms.Label();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.all = new System.Windows.Forms.CheckBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.bar1 = new System.Windows.Forms.ProgressBar();
            this.button2 = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.encodingL = new System.Windows.Forms.Label();
            this.encodingCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.pagesizeCombo = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(88, 40);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(320, 20);
            this.textBox1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(88, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(288, 16);
            this.label1.TabIndex = 10;
            this.label1.Text = "Path to HTML file or directory:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(88, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(288, 16);
            this.label2.TabIndex = 8;
            this.label2.Text = "Path to output file or directory:";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(88, 104);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(320, 20);
            this.textBox2.TabIndex = 3;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(345, 235);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(95, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "Convert";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // msg
            // 
            this.msg.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.msg.Location = new System.Drawing.Point(16, 216);
            this.msg.Name = "msg";
            this.msg.Size = new System.Drawing.Size(424, 16);
            this.msg.TabIndex = 10;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(416, 40);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(24, 23);
            this.button5.TabIndex = 0;
            this.button5.Text = "...";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(416, 104);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(24, 23);
            this.button6.TabIndex = 2;
            this.button6.Text = "...";
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // all
            // 
            this.all.Location = new System.Drawing.Point(16, 164);
            this.all.Name = "all";
            this.all.Size = new System.Drawing.Size(208, 24);
            this.all.TabIndex = 13;
            this.all.Text = "Convert all files in HTML directory ";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(16, 235);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(133, 23);
            this.linkLabel1.TabIndex = 14;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Purchase and pricing!";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // bar1
            // 
            this.bar1.Location = new System.Drawing.Point(16, 191);
            this.bar1.Name = "bar1";
            this.bar1.Size = new System.Drawing.Size(208, 10);
            this.bar1.TabIndex = 16;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(232, 235);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(95, 23);
            this.button2.TabIndex = 17;
            this.button2.Text = "Stop";
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(16, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(16, 80);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(64, 64);
            this.pictureBox2.TabIndex = 18;
            this.pictureBox2.TabStop = false;
            // 
            // radioButton1
            // 
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(88, 128);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(43, 24);
            this.radioButton1.TabIndex = 19;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "*.rtf";
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.Location = new System.Drawing.Point(137, 128);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(51, 24);
            this.radioButton2.TabIndex = 20;
            this.radioButton2.Text = "*.doc";
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // radioButton3
            // 
            this.radioButton3.Location = new System.Drawing.Point(194, 128);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(51, 24);
            this.radioButton3.TabIndex = 20;
            this.radioButton3.Text = "*.txt";
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
            // 
            // encodingL
            // 
            this.encodingL.AutoSize = true;
            this.encodingL.Location = new System.Drawing.Point(277, 183);
            this.encodingL.Name = "encodingL";
            this.encodingL.Size = new System.Drawing.Size(55, 13);
            this.encodingL.TabIndex = 21;
            this.encodingL.Text = "Encoding:";
            // 
            // encodingCombo
            // 
            this.encodingCombo.FormattingEnabled = true;
            this.encodingCombo.Items.AddRange(new object[] {
            "Auto-Detect",
            "windows-1250",
            "windows-1251",
            "windows-1252",
            "windows-1253",
            "windows-1254",
            "windows-1255",
            "windows-1256",
            "windows-1257",
            "windows-1258",
            "iso-8859-1",
            "iso-8859-5",
            "utf-8",
            "utf-16",
            "koi8-r",
            "ibm866",
            "shift_jis",
            "gb2312"});
            this.encodingCombo.Location = new System.Drawing.Point(335, 180);
            this.encodingCombo.Margin = new System.Windows.Forms.Padding(0);
            this.encodingCombo.Name = "encodingCombo";
            this.encodingCombo.Size = new System.Drawing.Size(105, 21);
            this.encodingCombo.TabIndex = 22;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(276, 158);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 21;
            this.label3.Text = "Page size:";
            // 
            // pagesizeCombo
            // 
            this.pagesizeCombo.FormattingEnabled = true;
            this.pagesizeCombo.Items.AddRange(new object[] {
            "A4",
            "A3",
            "A5",
            "A6",
            "Letter",
            "B5Jis",
            "B5Iso",
            "B6",
            "Folio",
            "Legal",
            "Statement",
            "Executive",
            "Oficio2"});
            this.pagesizeCombo.Location = new System.Drawing.Point(335, 155);
            this.pagesizeCombo.Margin = new System.Windows.Forms.Padding(0);
            this.pagesizeCombo.Name = "pagesizeCombo";
            this.pagesizeCombo.Size = new System.Drawing.Size(105, 21);
            this.pagesizeCombo.TabIndex = 22;
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(458, 272);
            this.Controls.Add(this.pagesizeCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.encodingCombo);
            this.Controls.Add(this.encodingL);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.bar1);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.all);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.msg);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.pictureBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "HTML-to-RTF Pro DLL .Net - SautinSoft Demo";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            // Runs the message loop on this thread until the form closes; the STAThread attribute
            // gives it the single-threaded apartment the file dialogs need.
            Application.Run(new Form1());
        }

        /// <summary>
        /// Sets the progress bar's upper bound from any thread: off the UI thread it re-calls
        /// itself through Invoke, which blocks the worker until the UI thread has applied the
        /// value.
        /// </summary>
        public void BarMax(int val)
        {
            if (bar1.InvokeRequired)
            {
                bar1.Invoke(new SetProgressVal(BarMax), new object[] {val});
                return;
            }
            bar1.Maximum = val;
        }

        /// <summary>
        /// Same marshalling as BarMax for the current position; the value must lie between 0 and
        /// the Maximum already set, or ProgressBar throws.
        /// </summary>
        public void BarVal(int val)
        {
            if (bar1.InvokeRequired)
            {
                bar1.Invoke(new SetProgressVal(BarVal), new object[] {val});
                return;
            }
            bar1.Value = val;
        }
        
        /// <summary>
        /// Checks that both boxes are filled and the input file exists, showing the first problem
        /// in msg. Even in directory mode the input must be an existing file, since the folder is
        /// taken from it.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            // A click while a conversion runs is ignored, so Stop still reaches the running worker.
            if (newThread != null && newThread.IsAlive)
                return;
            msg.Text = "";
            if (textBox1.Text == "")
            {
                msg.Text = "Input HTML file path!";
                return;
            }
            if (textBox2.Text == "")
            {
                msg.Text = "Input RTF file path!";
                return;
            }
            if (File.Exists(textBox1.Text) == false)
            {
                msg.Text = "File " + Path.GetFileName(textBox1.Text) + " doesn't exist!";
                return;
            }
            // Paths are saved before the run starts, so they are remembered even if the conversion
            // fails.
            SaveToReg(textBox1.Text, textBox2.Text);
                        
            msg.Text = "Converting ...";
            // The form stays responsive while converting. newThread keeps the worker so Stop
            // can abort it.
            newThread = new Thread(new ThreadStart(ConvertHTML));
            newThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread: builds one converter, applies format, page size and encoding,
        /// then converts either the single input or each matching file in its folder. Conversion
        /// errors are caught and reported as text in msg.
        /// </summary>
        private void ConvertHTML()
        {
            HtmlToRtf toRtf = new HtmlToRtf();
            //Selecting Output format
            if (radioButton1.Checked == true)
            {
                toRtf.OutputFormat = SautinSoft.HtmlToRtf.eOutputFormat.RTF;
                // SetOutput waits for the UI thread, so the box already holds the new extension
                // when ConvertFile reads it below; for example out.doc with *.rtf chosen becomes
                // out.rtf.
                SetOutput(Path.ChangeExtension(textBox2.Text, ".rtf"));
            }
            else if (radioButton2.Checked == true)
            {
                toRtf.OutputFormat = SautinSoft.HtmlToRtf.eOutputFormat.DOC;
                SetOutput(Path.ChangeExtension(textBox2.Text, ".doc"));
            }
            else if (radioButton3.Checked == true)
            {
                toRtf.OutputFormat = SautinSoft.HtmlToRtf.eOutputFormat.TXT;
                SetOutput(Path.ChangeExtension(textBox2.Text, ".txt"));
            }

            //Selecting Page Size
            if ((string)pagesizeCombo.SelectedItem == "Letter")
            {
                toRtf.PageStyle.PageSize.Letter();
            }
            else if ((string)pagesizeCombo.SelectedItem == "A4")
            {
                toRtf.PageStyle.PageSize.A4();
            }
            else if ((string)pagesizeCombo.SelectedItem == "A3")
            {
                toRtf.PageStyle.PageSize.A3();
            }
            else if ((string)pagesizeCombo.SelectedItem == "A5")
            {
                toRtf.PageStyle.PageSize.A5();
            }
            else if ((string)pagesizeCombo.SelectedItem == "A6")
            {
                toRtf.PageStyle.PageSize.A6();
            }
            else if ((string)pagesizeCombo.SelectedItem == "B5Jis")
            {
                toRtf.PageStyle.PageSize.B5Jis();
            }
            else if ((string)pagesizeCombo.SelectedItem == "B5Iso")
            {
                toRtf.PageStyle.PageSize.B5Iso();
            }
            else if ((string)pagesizeCombo.SelectedItem == "B6")
            {
                toRtf.PageStyle.PageSize.B6();
            }
            else if ((string)pagesizeCombo.SelectedItem == "Folio")
            {
                toRtf.PageStyle.PageSize.Folio();
            }
            else if ((string)pagesizeCombo.SelectedItem == "Legal")
            {
                toRtf.PageStyle.PageSize.Legal();
            }
            else if ((string)pagesizeCombo.SelectedItem == "Statement")
            {
                toRtf.PageStyle.PageSize.Statement();
            }
            else if ((string)pagesizeCombo.SelectedItem == "Executive")
            {
                toRtf.PageStyle.PageSize.Executive();
            }
            else if ((string)pagesizeCombo.SelectedItem == "Oficio2")
            {
                toRtf.PageStyle.PageSize.Oficio2();
            }

            //Selecting encoding
            if ((string)encodingCombo.SelectedItem == "Auto-Detect")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Auto_Detect;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1250")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1250_CE;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1251")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1251_Cyrillic;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1252")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1252_Latin1;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1253")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1253_Latin_Greek;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1254")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1254_Turkish;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1255")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1255_Hebrew;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1256")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1256_Arabic;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1257")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1257_BalticRim;
            }
            else if ((string)encodingCombo.SelectedItem == "windows-1258")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Windows_1258_Vietnamese;
            }
            else if ((string)encodingCombo.SelectedItem == "iso-8859-1")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.ISO_8859_1_Latin_I;
            }
            else if ((string)encodingCombo.SelectedItem == "iso-8859-5")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.ISO_8859_5_Cyrillic;
            }
            else if ((string)encodingCombo.SelectedItem == "utf-8")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.UTF_8;
            }
            else if ((string)encodingCombo.SelectedItem == "utf-16")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.UTF_16;
            }
            else if ((string)encodingCombo.SelectedItem == "koi8-r")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.KOI8_R_Russian_Internet;
            }
            else if ((string)encodingCombo.SelectedItem == "ibm866")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.IBM_866_OEM_Cyrillic;
            }
            else if ((string)encodingCombo.SelectedItem == "shift_jis")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.Shift_JIS;
            }
            else if ((string)encodingCombo.SelectedItem == "gb2312")
            {
                toRtf.Encoding = HtmlToRtf.eEncoding.GB2312;
            }

            if (!all.Checked)
            {
                // Single file: the bar's range is 0 to 1, so it shows empty until ConvertFile
                // returns and full after a success.
                SetText("Converting " + Path.GetFileName(textBox1.Text));
                BarMax(1);
                BarVal(0);

                try
                {
                    toRtf.ConvertFile(textBox1.Text, textBox2.Text);
                    SetText("Done!");
                    BarVal(1);
                    // Reached only when ConvertFile returned, so a failed conversion opens
                    // nothing.
                    OpenWithDesktop(textBox2.Text);
                }
                catch
                {
                    SetText("Converting failed.");
                }
            }
            else
            {//convert a set of files in the directory
                // GetFullPath lets a relative input still yield a folder; output files go to the
                // output box's folder under each input's base name.
                string htmlDir = Path.GetDirectoryName(Path.GetFullPath(textBox1.Text));
                string rtfDir = Path.GetDirectoryName(textBox2.Text);

                // The *.htm* pattern picks up both .htm and .html files.
                string[] htmlPathes = Directory.GetFiles(htmlDir, "*.htm*"); 
                
                BarVal(0);
                // Maximum is count minus one because BarVal(f) reports the zero-based index of the
                // file just handled; with 3 files it shows 0, 1, 2 and ends full. With no files
                // the bar keeps its old Maximum and the message reads 0 of 0.
                if (htmlPathes.Length > 0)
                    BarMax(htmlPathes.Length - 1);

                int i = 0;
                string s = "";
                for (int f = 0; f < htmlPathes.Length; f++)
                {
                    if (radioButton1.Checked==true)
                        rtfPath = Path.ChangeExtension(htmlPathes[f], ".rtf");
                    else if (radioButton2.Checked == true)
                        rtfPath = Path.ChangeExtension(htmlPathes[f], ".doc");
                    else
                        rtfPath  = Path.ChangeExtension(htmlPathes[f], ".txt");
                    
                    // Example: input C:\in\a.html, output C:\out\x.rtf and *.doc chosen give
                    // a.doc, then C:\out\a.doc.
                    rtfPath = Path.GetFileName(rtfPath);
                    rtfPath = Path.Combine(rtfDir, rtfPath);

                    s = (f + 1).ToString() + " of " + htmlPathes.Length.ToString()
                        + " Converting " + Path.GetFileName(htmlPathes[f]);
                    SetText(s);
                    // A failing file is skipped without a message; i counts only successes for the
                    // final tally, for example Done! 2 of 3.
                    try {
                        toRtf.ConvertFile(htmlPathes[f], rtfPath);                        
                        i++;
                    }
                    catch {}
                    BarVal(f);
                }
                s = "Done! " + i.ToString() + " of " + htmlPathes.Length.ToString() 
                    + " file(s) converted successfully.";
                SetText(s);
                OpenWithDesktop(textBox2.Text);
            }            
        }

        // Open and Save record
        private void SaveToReg(string htmlPath, string rtfPath)
        {
            // Writes both paths two subkeys below HKCU\Software; CreateSubKey creates any missing
            // level. Any exception inside the try is swallowed, so saving never stops a
            // conversion.
            try
            {
                //CreateSubKey opens a key with write access!
                RegistryKey RootKey = Registry.CurrentUser.CreateSubKey("Software");
                RegistryKey Key = RootKey.CreateSubKey("SautinSoft");
                RegistryKey Key1 = Key.CreateSubKey("HTML-to-RTF Pro DLL .Net");

                Key1.SetValue("HTML path", htmlPath);
                Key1.SetValue("RTF path", rtfPath);
                Key1.Close();
                Key.Close();
                RootKey.Close();
            }
            catch { }
        }

        /// <summary>
        /// Reads the values SaveToReg wrote, from the same key chain; because CreateSubKey is used,
        /// the keys exist afterwards even if they did not before. A value of another type makes the
        /// string cast throw, and the catch leaves the fields as they were.
        /// </summary>
        private void OpenFromReg()
        {
            try
            {
                //CreateSubKey opens a key with write access!
                RegistryKey RootKey = Registry.CurrentUser.CreateSubKey("Software");
                RegistryKey Key = RootKey.CreateSubKey("SautinSoft");
                RegistryKey Key1 = Key.CreateSubKey("HTML-to-RTF Pro DLL .Net");

                htmlPath = (string)Key1.GetValue("HTML path");
                rtfPath = (string)Key1.GetValue("RTF path");
                Key1.Close();
                Key.Close();
                RootKey.Close();
            }
            catch { }
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Writes the status label from any thread, re-calling itself through Invoke when needed;
        /// Invoke waits, so the worker continues only after the label has changed.
        /// </summary>
        public void SetText(string text)
        {
            if (msg.InvokeRequired)
            {
                msg.Invoke(new SetTextCallback(SetText), new object[] { text });
                return;
            }
            msg.Text = text;
        }

        /// <summary>
        /// Sets the output box from the worker thread, marshalled to the UI thread like SetText.
        /// </summary>
        private void SetOutput(string text)
        {
            if (textBox2.InvokeRequired)
            {
                textBox2.Invoke(new SetTextCallback(SetOutput), new object[] { text });
                return;
            }
            textBox2.Text = text;
        }

        private void button4_Click(object sender, System.EventArgs e)
        {
            Process.Start("http://www.vendor.example/products/html-to-rtf/order.php");
        }

        /// <summary>
        /// Picks an input file and proposes an output beside it with the same base name and .rtf,
        /// for example C:\docs\page.html gives C:\docs\page.rtf.
        /// </summary>
        private void button5_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = Path.GetDirectoryName(htmlPath);
            fd.Filter = "HTML (*.html) | *.htm*";
            fd.FilterIndex = 2;
            fd.RestoreDirectory = true;
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                
                textBox1.Text = fd.FileName;

                int startpos = textBox1.Text.LastIndexOf(Path.DirectorySeparatorChar);
                int pos = textBox1.Text.LastIndexOf(".");
                try
                {
                    // name keeps the leading separator, for example \page, so s + name rebuilds
                    // the path without its extension. With no dot the length is negative,
                    // Substring throws, and the output box stays unchanged.
                    string s = textBox1.Text.Substring(0, startpos);
                    string name = textBox1.Text.Substring(startpos, pos - startpos);
                    textBox2.Text = s + name;
                    textBox2.Text = Path.ChangeExtension(textBox2.Text, ".rtf");
                }
                catch { }
            }
        }

        /// <summary>
        /// Chooses the output file, starting in the input file's folder with its base name; with no
        /// input it starts at the saved rtfPath with a fixed default name.
        /// </summary>
        private void button6_Click(object sender, System.EventArgs e)
        {
            msg.Text = "";
            SaveFileDialog sd = new SaveFileDialog();
            sd.CreatePrompt = true;
            sd.OverwritePrompt = true;
            if (textBox1.Text == "")
            {
                sd.FileName = "myText";
                sd.InitialDirectory = rtfPath;
            }
            else
            {
                int startpos = textBox1.Text.LastIndexOf(Path.DirectorySeparatorChar);
                int pos = textBox1.Text.LastIndexOf(".");
                // A dot before the last separator, or none, means the name has no extension.
                if (pos <= startpos)
                    pos = textBox1.Text.Length;
                string s = textBox1.Text.Substring(0, Math.Max(startpos, 0));
                // Example: C:\docs\page.html gives startpos 7 and pos 12, so the folder is C:\docs
                // and the name is page. With no separator startpos is -1, the folder is empty and
                // the name starts at index 0.
                string name = textBox1.Text.Substring(startpos + 1, pos - startpos - 1);
                sd.FileName = name;
                sd.InitialDirectory = s;
            }
            sd.DefaultExt = "*";
            sd.Filter = "RTF |*.rtf";
            if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBox2.Text = sd.FileName;             	
            }
        }

        private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            OpenWithDesktop("http://www.vendor.example/products/html-to-rtf/order.php");
        }

        /// <summary>
        /// Opens a document or an address with the desktop's associated application. On Unix,
        /// Process.Start does not reach the desktop's opener by itself, so xdg-open is started.
        /// When nothing can open the target, it is left unopened; a conversion has still succeeded.
        /// </summary>
        private void OpenWithDesktop(string target)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", "\"" + target + "\"");
                else
                    Process.Start(target);
            }
            catch { }
        }

        private void button4_Click_1(object sender, System.EventArgs e)
        {
            msg.Text = "";
            bar1.Value = 0;
            if (Path.GetExtension(textBox2.Text).ToLower() != @".rtf")
                textBox2.Text = Path.ChangeExtension(textBox2.Text, ".rtf");
            if (all.Checked)
            {
                textBox2.Text = Path.GetDirectoryName(textBox2.Text);
                if (textBox2.Text[textBox2.Text.Length - 1] != '\\')
                    textBox2.Text += @"\";
            }
            Process.Start(textBox2.Text);            
        }

        private void button2_Click_1(object sender, System.EventArgs e)
        {
            // Before the first Convert click newThread is null and Stop does nothing.
            if (newThread != null)
            {
                newThread.Abort();
                // Queued behind any report that the worker left waiting, so they cannot undo these.
                BeginInvoke(new SetTextCallback(SetText), new object[] { "Converting stopped" });
                BeginInvoke(new SetProgressVal(BarVal), new object[] { 0 });
            }
        }

        /// <summary>
        /// Switching format rewrites the output box's extension so the path shown matches what
        /// ConvertHTML writes; an empty box is left alone, and a path ChangeExtension rejects stays
        /// as typed.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
        {
            if (textBox2.Text != "")
            {
                try
                {
                    textBox2.Text = Path.ChangeExtension(textBox2.Text, ".rtf");
                }
                catch {}
            }
        }

        /// <summary>
        /// Same as radioButton1_CheckedChanged, for the .doc format.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
        {
            if (textBox2.Text != "")
            {
                try
                {
                    textBox2.Text = Path.ChangeExtension(textBox2.Text, ".doc");
                }
                catch { }
            }
        }

        /// <summary>
        /// Same as radioButton1_CheckedChanged, for the .txt format.
        /// </summary>
        private void radioButton3_CheckedChanged(object sender, System.EventArgs e)
        {
            if (textBox2.Text != "")
            {
                try
                {
                    textBox2.Text = Path.ChangeExtension(textBox2.Text, ".txt");
                }
                catch { }
            }
        }        
    }
}

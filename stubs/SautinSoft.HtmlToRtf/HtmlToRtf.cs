// Stand-in for the vendor's HTML-to-RTF converter library (namespace SautinSoft), which is not to
// be had here. It holds only the members that src/Program.cs calls, and does the conversion itself:
// the HTML is read in the chosen encoding, parsed with HtmlAgilityPack, and the page's text is
// written as RTF (also for DOC) or as plain UTF-8 text.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace SautinSoft
{
    public class HtmlToRtf
    {
        public enum eOutputFormat { RTF, DOC, TXT }

        public enum eEncoding
        {
            Auto_Detect, Windows_1250_CE, Windows_1251_Cyrillic, Windows_1252_Latin1,
            Windows_1253_Latin_Greek, Windows_1254_Turkish, Windows_1255_Hebrew, Windows_1256_Arabic,
            Windows_1257_BalticRim, Windows_1258_Vietnamese, ISO_8859_1_Latin_I, ISO_8859_5_Cyrillic,
            UTF_8, UTF_16, KOI8_R_Russian_Internet, IBM_866_OEM_Cyrillic, Shift_JIS, GB2312
        }

        // The encoding names of eEncoding, in its order; Auto_Detect has none.
        private static readonly string[] encodingNames = {
            null, "windows-1250", "windows-1251", "windows-1252", "windows-1253", "windows-1254",
            "windows-1255", "windows-1256", "windows-1257", "windows-1258", "iso-8859-1", "iso-8859-5",
            "utf-8", "utf-16", "koi8-r", "ibm866", "shift_jis", "gb2312" };

        // Elements that start and end a line of their own.
        private const string blocks = " p div h1 h2 h3 h4 h5 h6 ul ol li dl dt dd table tr blockquote pre hr address section article header footer nav form ";

        public eOutputFormat OutputFormat = eOutputFormat.RTF;
        public eEncoding Encoding = eEncoding.Auto_Detect;
        public PageStyle PageStyle = new PageStyle();

        private StringBuilder output;
        private bool rtf, lineStart;

        public void ConvertFile(string htmlPath, string outputPath)
        {
            byte[] bytes = File.ReadAllBytes(htmlPath);
            System.Text.Encoding encoding = Encoding == eEncoding.Auto_Detect
                ? DeclaredEncoding(bytes)
                : System.Text.Encoding.GetEncoding(encodingNames[(int)Encoding]);
            HtmlDocument doc = new HtmlDocument();
            // A byte-order mark, where there is one, decides over the encoding.
            doc.Load(new MemoryStream(bytes), encoding, true);

            rtf = OutputFormat != eOutputFormat.TXT;
            lineStart = true;
            output = new StringBuilder();
            Walk(doc.DocumentNode.SelectSingleNode("//body") ?? doc.DocumentNode);
            if (rtf)
            {
                output.Insert(0, @"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}\paperw" + PageStyle.PageSize.Width
                    + @"\paperh" + PageStyle.PageSize.Height + @"\uc1\pard\f0\fs24 ");
                output.Append(lineStart ? "}" : @"\par}");
            }
            File.WriteAllText(outputPath, output.ToString());
        }

        // The page's own charset (<meta charset> or http-equiv), else UTF-8.
        private static System.Text.Encoding DeclaredEncoding(byte[] bytes)
        {
            Match m = Regex.Match(System.Text.Encoding.ASCII.GetString(bytes),
                @"<meta[^>]*charset\s*=\s*[""']?([\w.:-]+)", RegexOptions.IgnoreCase);
            try
            {
                if (m.Success)
                    return System.Text.Encoding.GetEncoding(m.Groups[1].Value);
            }
            catch (ArgumentException) { }
            return new UTF8Encoding(false);
        }

        /// <summary>
        /// In this stub only the text, line breaks at block elements and bold, italic and underline
        /// reach the output, all in one fixed font; tables, images, fonts, colours and links are
        /// dropped, whereas the vendor's converter carries such formatting into the RTF.
        /// </summary>
        private void Walk(HtmlNode node)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    string text = Regex.Replace(HtmlEntity.DeEntitize(child.InnerText), @"\s+", " ");
                    if (lineStart)
                        text = text.TrimStart();
                    if (text.Length == 0)
                        continue;
                    foreach (char c in text)
                    {
                        if (!rtf)
                            output.Append(c);
                        else if (c == '\\' || c == '{' || c == '}')
                            output.Append('\\').Append(c);
                        else if (c > 127)
                            output.Append(@"\u").Append((short)c).Append('?');
                        else
                            output.Append(c);
                    }
                    lineStart = false;
                }
                else if (child.NodeType == HtmlNodeType.Element)
                {
                    string name = child.Name;
                    if (name == "head" || name == "title" || name == "script" || name == "style")
                        continue;
                    if (name == "br")
                    {
                        LineBreak();
                        continue;
                    }
                    bool block = blocks.Contains(" " + name + " ");
                    if (block && !lineStart)
                        LineBreak();
                    string mark = !rtf ? null : name == "b" || name == "strong" ? @"{\b "
                        : name == "i" || name == "em" ? @"{\i " : name == "u" ? @"{\ul " : null;
                    output.Append(mark);
                    Walk(child);
                    if (mark != null)
                        output.Append('}');
                    if (block && !lineStart)
                        LineBreak();
                }
            }
        }

        private void LineBreak()
        {
            output.Append(rtf ? "\\par\r\n" : "\r\n");
            lineStart = true;
        }
    }

    public class PageStyle
    {
        public PageSize PageSize = new PageSize();
    }

    // The paper size in twips (1/1440 inch); Letter until another is chosen.
    public class PageSize
    {
        public int Width = 12240, Height = 15840;

        private void Inches(double width, double height) { Width = (int)Math.Round(width * 1440); Height = (int)Math.Round(height * 1440); }
        private void Millimetres(double width, double height) { Inches(width / 25.4, height / 25.4); }

        public void Letter() { Inches(8.5, 11); }
        public void Legal() { Inches(8.5, 14); }
        public void Folio() { Inches(8.5, 13); }
        public void Oficio2() { Inches(8.5, 13.5); }
        public void Statement() { Inches(5.5, 8.5); }
        public void Executive() { Inches(7.25, 10.5); }
        public void A3() { Millimetres(297, 420); }
        public void A4() { Millimetres(210, 297); }
        public void A5() { Millimetres(148, 210); }
        public void A6() { Millimetres(105, 148); }
        public void B5Iso() { Millimetres(176, 250); }
        public void B5Jis() { Millimetres(182, 257); }
        public void B6() { Millimetres(125, 176); }
    }
}

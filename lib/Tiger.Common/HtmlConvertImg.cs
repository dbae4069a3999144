/*
 * Renders HTML into a Bitmap with its own small layout instead of a browser engine. GetBitmap
 * loads the markup, and Parse cuts it with the Token regex into a flat list of blocks: text lines,
 * table rows and images already loaded. Draw then stacks those blocks from top to bottom. Draw
 * runs twice over the same blocks. The first pass draws on a 1x1 probe bitmap only to learn the
 * height, and the second pass paints the real page at that height. The loaded images are disposed
 * only after both passes have used them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Tiger.Common
{
    /// <summary>
    /// Turns an HTML page (a local file or an http URL) into a picture, written from its callers (the
    /// size charts and descriptions that go up as images). There is no browser here, so it lays the
    /// page out itself, plainly: text in lines wrapped to the width, table rows as bordered cells side
    /// by side, and images scaled to fit the width; script and style are left out.
    /// The page is laid out browserWidth wide (750 when 0) and as high as it runs (or browserHeight),
    /// then the picture is scaled to thumbnailWidth (keeping its proportions when thumbnailHeight is 0);
    /// a thumbnailWidth of 0 keeps the page size.
    /// </summary>
    public class HtmlConvertImg
    {
        private const int DefaultWidth = 750;
        private const int Margin = 8;
        /// <summary>
        /// Matches one of four things: a comment, a whole script or style element (group 1, with \1
        /// requiring the same closing name), a tag (group 2 the slash, group 3 the name, group 4
        /// the attributes), or a run of text. Group 3 is unset only for text, comments and script
        /// or style, so Parse can tell them apart.
        /// </summary>
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(script|style)\b.*?</\1\s*>|<(/?)(\w+)([^>]*)>|[^<]+", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// The value may be double-quoted, single-quoted or bare, and just one of groups 1 to 3
        /// matches. Parse joins all three because the groups that did not match give empty strings.
        /// </summary>
        private static readonly Regex Source = new Regex(@"\bsrc\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
        /// <summary>
        /// Outside a table cell these tags end the running text line; inside a cell they add a
        /// newline.
        /// </summary>
        private static readonly HashSet<string> BlockTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "p", "div", "br", "li", "ul", "ol", "h1", "h2", "h3", "h4", "h5", "h6", "table", "hr", "dl", "dt", "dd", "center", "blockquote", "pre"
        };

        private readonly string url;
        private readonly int browserWidth;
        private readonly int browserHeight;
        private readonly int thumbnailWidth;
        private readonly int thumbnailHeight;

        public HtmlConvertImg(string url, int browserWidth, int browserHeight, int thumbnailWidth, int thumbnailHeight)
        {
            this.url = url;
            this.browserWidth = browserWidth;
            this.browserHeight = browserHeight;
            this.thumbnailWidth = thumbnailWidth;
            this.thumbnailHeight = thumbnailHeight;
        }

        // A piece of the page: a line of text, a row of table cells, or an image.
        private class Block
        {
            public string Text;
            public List<string> Cells;
            public Image Picture;
        }

        public Bitmap GetBitmap()
        {
            int width = browserWidth > 0 ? browserWidth : DefaultWidth;
            List<Block> blocks = Parse(Load(url));
            using (Font font = new Font(FontFamily.GenericSansSerif, 12f, GraphicsUnit.Pixel))
            {
                int height;
                // A Graphics object needs an image behind it, so a throwaway 1x1 bitmap lets Draw
                // measure text and return the total height without keeping any pixels.
                using (Bitmap probe = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(probe))
                    height = Draw(g, blocks, font, width);
                // A fixed browserHeight replaces the measured height, and whatever Draw places
                // below it falls outside the bitmap.
                if (browserHeight > 0)
                    height = browserHeight;
                Bitmap page = new Bitmap(width, Math.Max(height, 1));
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    Draw(g, blocks, font, width);
                }
                // Disposal waits until here because both Draw passes paint the same Picture
                // objects.
                foreach (Block b in blocks)
                    if (b.Picture != null)
                        b.Picture.Dispose();
                if (thumbnailWidth <= 0)
                    return page;
                // With a 750x1200 page and thumbnailWidth 300, h = 1200*300/750 = 480. The long
                // cast keeps Height*thumbnailWidth from overflowing int before the division.
                int h = thumbnailHeight > 0 ? thumbnailHeight : Math.Max(1, (int)((long)page.Height * thumbnailWidth / page.Width));
                Bitmap thumb = new Bitmap(thumbnailWidth, h);
                using (Graphics g = Graphics.FromImage(thumb))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(page, 0, 0, thumbnailWidth, h);
                }
                page.Dispose();
                return thumb;
            }
        }

        private static string Load(string address)
        {
            if (Regex.IsMatch(address, @"^https?://", RegexOptions.IgnoreCase))
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(address);
                }
            }
            // The callers write the file as UTF-8 or as Unicode with its byte order mark.
            return File.ReadAllText(address, Encoding.UTF8);
        }

        private static Image LoadImage(string address)
        {
            try
            {
                if (Regex.IsMatch(address, @"^https?://", RegexOptions.IgnoreCase))
                {
                    using (WebClient client = new WebClient())
                        return Image.FromStream(new MemoryStream(client.DownloadData(address)));
                }
                return Image.FromStream(new MemoryStream(File.ReadAllBytes(address)));
            }
            catch
            {
                // An image that can't be had is left out, as a browser leaves a broken image.
                return null;
            }
        }

        private static List<Block> Parse(string html)
        {
            List<Block> blocks = new List<Block>();
            StringBuilder text = new StringBuilder();
            List<string> row = null;
            StringBuilder cell = null;
            foreach (Match m in Token.Matches(html))
            {
                // Group 1 marks script or style, whose content is dropped. Comments leave every
                // group unset, so they are caught by their prefix instead of reaching the text
                // branch.
                if (m.Groups[1].Success || m.Value.StartsWith("<!--"))
                    continue;
                if (!m.Groups[3].Success)
                {
                    // Entities are decoded before whitespace runs shrink to one space. The text
                    // goes to the open cell when there is one, else to the running line.
                    string words = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
                    (cell ?? text).Append(words);
                    continue;
                }
                string tag = m.Groups[3].Value.ToLowerInvariant();
                bool closing = m.Groups[2].Value == "/";
                if (tag == "tr")
                {
                    if (!closing)
                    {
                        // Pending text is flushed first so that it is drawn above the row rather
                        // than merged into it.
                        Flush(blocks, text);
                        row = new List<string>();
                    }
                    else if (row != null)
                    {
                        // A cell still open at </tr> is kept even without its </td>. A row with no
                        // cells becomes a block with an empty Cells list, which Draw skips.
                        if (cell != null)
                            row.Add(cell.ToString().Trim());
                        blocks.Add(new Block { Cells = row });
                        row = null;
                        cell = null;
                    }
                }
                else if ((tag == "td" || tag == "th") && row != null)
                {
                    // Both an opening and a closing cell tag end the previous cell. After a
                    // closing tag cell is null, so text between cells falls into the running line
                    // until the next flush.
                    if (cell != null)
                        row.Add(cell.ToString().Trim());
                    cell = closing ? null : new StringBuilder();
                }
                else if (tag == "img" && !closing)
                {
                    Match src = Source.Match(m.Groups[4].Value);
                    Image picture = src.Success ? LoadImage(src.Groups[1].Value + src.Groups[2].Value + src.Groups[3].Value) : null;
                    // When the image cannot be loaded, nothing is flushed, so the text on both
                    // sides stays on one line.
                    if (picture != null)
                    {
                        Flush(blocks, text);
                        blocks.Add(new Block { Picture = picture });
                    }
                }
                else if (BlockTags.Contains(tag))
                {
                    // A newline inside a cell is shown as a line break by MeasureString and
                    // DrawString.
                    if (cell != null)
                        cell.Append('\n');
                    else
                        Flush(blocks, text);
                }
            }
            Flush(blocks, text);
            return blocks;
        }

        private static void Flush(List<Block> blocks, StringBuilder text)
        {
            // Trimming and dropping empty results means repeated block tags never produce blank
            // blocks. Clearing the builder starts the next line.
            string line = text.ToString().Trim();
            if (line.Length > 0)
                blocks.Add(new Block { Text = line });
            text.Length = 0;
        }

        /// <summary>
        /// Draws the blocks one under the other and returns the height they take.
        /// </summary>
        private static int Draw(Graphics g, List<Block> blocks, Font font, int width)
        {
            int y = Margin;
            // This is the drawable width between the two margins, kept at 1 or more so a tiny
            // width cannot give zero or negative sizes.
            int inner = Math.Max(width - 2 * Margin, 1);
            foreach (Block b in blocks)
            {
                if (b.Picture != null)
                {
                    // Images only shrink to fit and never grow. For a 1500x600 image and an inner
                    // width of 734: w = 734 and h = 600*734/1500 = 293.
                    int w = Math.Min(b.Picture.Width, inner);
                    int h = (int)((long)b.Picture.Height * w / Math.Max(b.Picture.Width, 1));
                    g.DrawImage(b.Picture, Margin, y, w, h);
                    y += h;
                }
                else if (b.Cells != null)
                {
                    if (b.Cells.Count == 0)
                        continue;
                    // Columns get equal widths, and the remainder of the integer division is left
                    // blank. For example 734/3 = 244, which leaves 2 pixels.
                    int w = inner / b.Cells.Count;
                    int h = 0;
                    foreach (string c in b.Cells)
                        h = Math.Max(h, (int)Math.Ceiling(g.MeasureString(c, font, w - 4).Height) + 4);
                    for (int i = 0; i < b.Cells.Count; i++)
                    {
                        g.DrawRectangle(Pens.Gray, Margin + i * w, y, w, h);
                        g.DrawString(b.Cells[i], font, Brushes.Black, new RectangleF(Margin + i * w + 2, y + 2, w - 4, h - 4));
                    }
                    y += h;
                }
                else
                {
                    SizeF size = g.MeasureString(b.Text, font, inner);
                    g.DrawString(b.Text, font, Brushes.Black, new RectangleF(Margin, y, inner, size.Height));
                    // Each text line is followed by a 4-pixel gap.
                    y += (int)Math.Ceiling(size.Height) + 4;
                }
            }
            // The bottom margin is added, so even an empty page measures 2*Margin = 16.
            return y + Margin;
        }
    }
}

/*
 * Turns note text into WinUI rich-text paragraphs. HasMarkdown only checks whether any markup is
 * present, and RenderMarkdown rebuilds a RichTextBlock line by line. Fenced blocks become one
 * monospace paragraph, and "#" headings become one bold run. Every other line goes through
 * AddInline, which uses one combined regex to split the line into plain, bold, italic, code and
 * link runs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace Board;

static partial class MarkdownRenderer
{
    // Detection only: # heading, ``` fence, **bold**, *italic*, `code`, [text](url).
    public static bool HasMarkdown(string t) =>
        MdHead().IsMatch(t) || t.Contains("```") || MdBold().IsMatch(t) || MdItalic().IsMatch(t)
        || MdCode().IsMatch(t) || MdLink().IsMatch(t);

    public static void RenderMarkdown(RichTextBlock box, string text, FontFamily font, double baseSize, Color fg)
    {
        box.Blocks.Clear();
        var codeFont = new FontFamily("Cascadia Mono, Consolas, monospace");
        // Normalizing CRLF first stops a stray '\r' from ending each line and breaking the fence
        // and heading checks.
        var lines = text.Replace("\r\n", "\n").Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            // Anything after the opening ``` on that line is dropped. Body lines are kept
            // untrimmed, so indentation survives.
            if (line.StartsWith("```"))
            {
                var body = new List<string>();
                i++;
                // With no closing fence, the rest of the text becomes code. Otherwise i stops on
                // the closing fence, and the outer i++ after continue skips it.
                for (; i < lines.Length && !lines[i].Trim().StartsWith("```"); i++) body.Add(lines[i]);
                var par = Para();
                par.Inlines.Add(new Run { Text = string.Join("\n", body), FontFamily = codeFont,
                    FontSize = Math.Max(9, baseSize - 1), Foreground = new SolidColorBrush(fg) });
                box.Blocks.Add(par);
                continue;
            }

            // The heading test runs on the trimmed line, so indented "## x" is still a heading.
            int hl = HeadLevel(line);
            if (hl > 0)
            {
                var par = Para();
                par.Inlines.Add(new Run
                {
                    Text = line.TrimStart('#').TrimStart(),
                    FontWeight = FontWeights.Bold,
                    FontSize = baseSize + Math.Max(1, 4 - hl) * 2,
                    FontFamily = font, Foreground = new SolidColorBrush(fg)
                });
                box.Blocks.Add(par);
                continue;
            }

            var p = Para();
            // The untrimmed line is passed here, so leading spaces of ordinary text stay visible.
            AddInline(p, lines[i], font, codeFont, baseSize, fg);
            box.Blocks.Add(p);
        }
    }

    static Paragraph Para() => new() { Margin = new Thickness(0) };

    // ATX heading: 1-6 hashes then a space, "#tag" / "#1984" without the space stay text.
    static int HeadLevel(string line)
    {
        int h = 0;
        while (h < line.Length && line[h] == '#') h++;
        // "#" alone, "#######" and "#tag" all return 0.
        return (h >= 1 && h <= 6 && h < line.Length && line[h] == ' ') ? h : 0;
    }

    /// <summary>
    /// There is no Multiline option, so (^|\n) stands in for line starts. Up to three leading
    /// spaces are allowed.
    /// </summary>
    [GeneratedRegex(@"(^|\n)\s{0,3}#{1,6}\s")]
    private static partial Regex MdHead();

    [GeneratedRegex(@"\*\*[^*\n]+\*\*")]
    private static partial Regex MdBold();

    /// <summary>
    /// The lookarounds keep the single stars of "**b**" from also counting as italic.
    /// </summary>
    [GeneratedRegex(@"(?<!\*)\*[^*\n]+\*(?!\*)")]
    private static partial Regex MdItalic();

    [GeneratedRegex(@"`[^`\n]+`")]
    private static partial Regex MdCode();

    [GeneratedRegex(@"\[[^\]\n]+\]\([^)\n]+\)")]
    private static partial Regex MdLink();

    // Longest alternative first ("**b**" before "*i*"); [text](url) shows its text as a link,
    // the url itself is hidden.
    [GeneratedRegex(@"\*\*(?<b>[^*\n]+)\*\*|(?<!\*)\*(?<i>[^*\n]+)\*(?!\*)|`(?<c>[^`\n]+)`|\[(?<t>[^\]\n]+)\]\((?<u>[^)\n]+)\)")]
    private static partial Regex InlineRx();

    static void AddInline(Paragraph p, string line, FontFamily txt, FontFamily code, double size, Color fg)
    {
        var brush = new SolidColorBrush(fg);
        int pos = 0;
        foreach (Match m in InlineRx().Matches(line))
        {
            // Text between the previous match and this one is emitted as plain text.
            if (m.Index > pos) p.Inlines.Add(new Run { Text = line[pos..m.Index], FontFamily = txt, FontSize = size, Foreground = brush });
            if (m.Groups["b"].Success)
                p.Inlines.Add(new Run { Text = m.Groups["b"].Value, FontWeight = FontWeights.Bold, FontFamily = txt, FontSize = size, Foreground = brush });
            else if (m.Groups["i"].Success)
                p.Inlines.Add(new Run { Text = m.Groups["i"].Value, FontStyle = Windows.UI.Text.FontStyle.Italic, FontFamily = txt, FontSize = size, Foreground = brush });
            else if (m.Groups["c"].Success)
                p.Inlines.Add(new Run { Text = m.Groups["c"].Value, FontFamily = code, FontSize = Math.Max(9, size - 1), Foreground = brush });
            else if (m.Groups["t"].Success)
            {
                // Only an absolute http(s) url becomes a link, so a pasted "javascript:" stays text.
                string url = m.Groups["u"].Value;
                if (Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    // The link run gets no Foreground, so it keeps the hyperlink's own colouring.
                    var link = new Hyperlink { NavigateUri = uri };
                    link.Inlines.Add(new Run { Text = m.Groups["t"].Value, FontFamily = txt, FontSize = size });
                    p.Inlines.Add(link);
                }
                else p.Inlines.Add(new Run { Text = m.Value, FontFamily = txt, FontSize = size, Foreground = brush });
            }
            // pos always moves past the whole match, so the next plain slice starts after the
            // markup.
            pos = m.Index + m.Length;
        }
        // An empty line still gets one empty run, so its paragraph is not left without inlines.
        if (pos < line.Length || line.Length == 0)
            p.Inlines.Add(new Run { Text = line[pos..], FontFamily = txt, FontSize = size, Foreground = brush });
    }
}

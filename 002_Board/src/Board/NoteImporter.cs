/*
 * Turns files chosen by extension into Note objects filed under one localized project. Each source
 * gets an ImportID built from its full path, and sources whose ID is already in the existing set
 * are skipped. One XML extension holds many notes and is streamed element by element. HTML goes
 * through a chain of regex replacements, RTF is parsed by a WinUI RichEditBox, and any other
 * accepted file keeps its text. A file that fails to read is logged and skipped, and the rest of
 * the batch goes on.
 */
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Controls;
using App.Resources;
using TackNote;

namespace Board;
static partial class NoteImporter
{
    public static string ImportedProject => Loc.Localize(StringTable.CachedString588());
    public static readonly string[] Extensions = { StringTable.CachedString603(), StringTable.CachedString604(), StringTable.CachedString605(), StringTable.CachedString606(), StringTable.CachedString593(), StringTable.CachedString594(), StringTable.CachedString595(), StringTable.CachedString590() };

    public static List<Note> ImportFiles(IEnumerable<string> paths, string subfolder, ISet<string> existing)
    {
        var notes = new List<Note>();
        foreach (string p in paths)
        {
            // The ID is checked before the file is opened, so a re-import of the same path costs
            // no read.
            string importId = StringTable.CachedString589() + Path.GetFullPath(p);
            if (existing.Contains(importId)) continue;
            string ext = Path.GetExtension(p).ToLowerInvariant();
            if (!Extensions.Contains(ext)) continue;
            if (ext == StringTable.CachedString590())
            {
                notes.AddRange(ImportXmlNotes(p, subfolder, existing));
                continue;
            }
            string t;
            try { t = File.ReadAllText(p, Encoding.UTF8); }
            catch (Exception ex) { Logger.WriteLine(StringTable.CachedString591() + Path.GetFileName(p) + StringTable.CachedString592() + ex.Message + StringTable.CachedString124()); continue; }
            var note = new Note
            {
                Title = Path.GetFileNameWithoutExtension(p), Homeless = true,
                Project = ImportedProject, Subfolder = string.IsNullOrWhiteSpace(subfolder) ? null : subfolder.Trim(), ImportID = importId,
                CreatedAt = File.GetCreationTimeUtc(p), UpdatedAt = File.GetLastWriteTimeUtc(p)
            };
            // For HTML, a non-blank title tag, after entity decoding, replaces the file name as
            // the title.
            if (ext == StringTable.CachedString593() || ext == StringTable.CachedString594())
            {
                note.Text = HtmlToText(t);
                string? htmlTitle = TitleRegex().Match(t) is { Success: true } titleMatch ? WebUtility.HtmlDecode(titleMatch.Groups[1].Value).Trim() : null;
                if (!string.IsNullOrWhiteSpace(htmlTitle)) note.Title = htmlTitle;
            }
            else if (ext == StringTable.CachedString595())
            {
                // The raw RTF is kept as RichBody, and only the plain text is derived from it.
                note.RichBody = Encoding.UTF8.GetBytes(t);
                note.Text = RtfToText(t);
            }
            else note.Text = t.Replace(StringTable.CachedString567(), StringTable.CachedString420()).Trim();
            notes.Add(note);
        }
        return notes;
    }

    static List<Note> ImportXmlNotes(string path, string subfolder, ISet<string> existing)
    {
        var notes = new List<Note>();
        // With DTDs ignored and a null resolver, external resources named in the file are not
        // loaded.
        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true };
        // The counter also grows for skipped elements, so each ID depends on the note's position
        // in the file.
        int i = 0;
        try
        {
            using var xml = XmlReader.Create(path, settings);
            while (xml.ReadToFollowing(StringTable.CachedString131()))
            {
                // The subtree reader is confined to one note element. Disposing it moves the outer
                // reader past that element.
                using var note = xml.ReadSubtree();
                string title = StringTable.CachedString117(), body = StringTable.CachedString117(), created = StringTable.CachedString117(), modified = StringTable.CachedString117();
                note.Read();
                while (!note.EOF)
                {
                    if (note.NodeType == XmlNodeType.Element && (note.Name == StringTable.CachedString334() || note.Name == StringTable.CachedString596() || note.Name == StringTable.CachedString333() || note.Name == StringTable.CachedString332()))
                    {
                        // ReadElementContentAsString already moves past the element, so the else
                        // branch calls Read only for other nodes. Calling both would skip a
                        // sibling.
                        string name = note.Name, value = note.ReadElementContentAsString();
                        if (name == StringTable.CachedString334()) title = value;
                        else if (name == StringTable.CachedString596()) body = value;
                        else if (name == StringTable.CachedString333()) created = value;
                        else modified = value;
                    }
                    else note.Read();
                }
                string importId = StringTable.CachedString597() + Path.GetFullPath(path) + StringTable.CachedString487() + (i++);
                string clean = HtmlToText(body);
                // A note is dropped if it was already imported or if both its title and its
                // cleaned body are empty.
                if (existing.Contains(importId) || (title.Trim().Length == 0 && clean.Length == 0)) continue;
                // Unlike ImportFiles, a blank subfolder becomes a fixed string here rather than
                // null. UpdatedAt falls back to the created date.
                notes.Add(new Note
                {
                    Title = title.Trim(), Text = clean,
                    Homeless = true, Project = ImportedProject,
                    Subfolder = string.IsNullOrWhiteSpace(subfolder) ? StringTable.CachedString598() : subfolder.Trim(), ImportID = importId,
                    CreatedAt = ParseDate(created),
                    UpdatedAt = ParseDate(modified) ?? ParseDate(created)
                });
            }
        }
        catch (Exception ex) { Logger.WriteLine(StringTable.CachedString591() + Path.GetFileName(path) + StringTable.CachedString599() + ex.Message + StringTable.CachedString124()); }
        // The catch sits outside the loop, so an error ends this file but keeps the notes
        // collected before it.
        return notes;
    }

    /// <summary>
    /// The string is parsed with one exact format in the invariant culture and treated as UTC.
    /// Empty or malformed input yields null.
    /// </summary>
    static DateTime? ParseDate(string s) =>
        DateTime.TryParseExact(s.Trim(), StringTable.CachedString600(), CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;

    /// <summary>
    /// Order matters. Head, script and style blocks are removed with their content before the
    /// generic tag strip. List items and block ends become line breaks before the other tags
    /// vanish. Decoding comes last, so an escaped tag is not stripped.
    /// </summary>
    static string HtmlToText(string html)
    {
        string t = HeadRegex().Replace(html, StringTable.CachedString117());
        t = ScriptStyleRegex().Replace(t, StringTable.CachedString117());
        t = ListItemRegex().Replace(t, StringTable.CachedString601());
        t = BreakTagRegex().Replace(t, StringTable.CachedString420());
        t = TagRegex().Replace(t, StringTable.CachedString117());
        t = WebUtility.HtmlDecode(t);
        // Three or more consecutive newlines collapse: for "a\n\n\nb" the run "\n\n\n" matches,
        // while "a\n\nb" is left as it is.
        t = BlankLinesRegex().Replace(t.Replace(StringTable.CachedString567(), StringTable.CachedString420()), StringTable.CachedString602());
        return t.Trim();
    }

    static string RtfToText(string rtf)
    {
        var b = new Microsoft.UI.Xaml.Controls.RichEditBox();
        b.Document.SetText(TextSetOptions.FormatRtf, rtf);
        b.Document.GetText(TextGetOptions.None, out string t);
        // The trailing carriage return is trimmed first, and the remaining ones become newlines
        // before blank runs collapse.
        return BlankLinesRegex().Replace(t.TrimEnd('\r')
            .Replace(StringTable.CachedString567(), StringTable.CachedString420()).Replace('\r', '\n'), StringTable.CachedString602()).Trim();
    }

    [GeneratedRegex(@"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex TitleRegex();
    [GeneratedRegex(@"<head[^>]*>.*?</head>", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex HeadRegex();
    /// <summary>
    /// The backreference makes the closing tag match the opening one, so a script block is not
    /// ended by a style tag.
    /// </summary>
    [GeneratedRegex(@"<(script|style)[^>]*>.*?</\1>", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex ScriptStyleRegex();
    [GeneratedRegex(@"<\s*(br|/p|/div|/h[1-6]|/tr)[^>]*>", RegexOptions.IgnoreCase)]
    private static partial Regex BreakTagRegex();
    [GeneratedRegex(@"<[^>]+>")]
    private static partial Regex TagRegex();
    [GeneratedRegex(@"<\s*li[^>]*>", RegexOptions.IgnoreCase)]
    private static partial Regex ListItemRegex();
    [GeneratedRegex(@"\n[ \t]*\n(\s*\n)+")]
    private static partial Regex BlankLinesRegex();
}

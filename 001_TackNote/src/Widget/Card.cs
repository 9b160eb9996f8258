/*
 * Turns the app's notes file into Adaptive Card JSON for a widget. Read loads the file, first
 * unprotecting it when it begins with the magic bytes. Entries then folds the note array into one
 * Entry per stack, newest first. Build chooses rows or a message from the State and the size, and
 * Row draws each entry as a colour bar, a title and a flap count. The card and each row carry
 * Action.Execute verbs made by Execute, and the colour bars are tiny PNGs that SolidPng encodes by
 * hand with its own chunk and CRC helpers.
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TackNote.Widget;

/// <summary>
/// The projection of the notes as the board sees it, read from notes.json alone so the widget works when the
/// app is closed. A note's colour is drawn as a solid 8x8 PNG data URI. Every selectable row carries verb=open
/// with its id.
/// </summary>
internal static class Card
{
    public static string NotesPath => Path.Combine(DataDir, "notes.json");

    /// <summary>
    /// This is the roaming application data folder plus TackNote, resolved again each time the
    /// property is read.
    /// </summary>
    public static string DataDir => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TackNote");

    // A file that opens with TNW1 is protected for the current user; anything else is plain JSON.
    private static readonly byte[] LocalMagic = "TNW1"u8.ToArray();
    /// <summary>
    /// Extra entropy passed to ProtectedData.Unprotect. Data protected with different entropy fails
    /// to unprotect, and Read then reports Unreadable.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("com.tacknote.windows.store.v1");

    /// <summary>
    /// Read returns NeverOpened for a missing file, NoNotes for a parsed but empty list and Notes
    /// otherwise. Any exception while reading, unprotecting or parsing gives Unreadable.
    /// </summary>
    internal enum State { Notes, NoNotes, NeverOpened, Unreadable }

    /// <summary>One stack: its first note and the number of flaps in it.</summary>
    internal sealed record Entry(Guid Id, string Title, string Colour, bool Private, int Flaps, double Updated);

    public static (State, List<Entry>) Read(string path)
    {
        if (!File.Exists(path)) return (State.NeverOpened, []);
        try
        {
            var blob = File.ReadAllBytes(path);
            // The magic prefix is sliced off, so only the bytes after it go to DPAPI. A file
            // without the prefix is parsed as it stands.
            var json = blob.AsSpan().StartsWith(LocalMagic)
                ? System.Security.Cryptography.ProtectedData.Unprotect(
                    blob[LocalMagic.Length..], Entropy,
                    System.Security.Cryptography.DataProtectionScope.CurrentUser)
                : blob;
            var entries = Entries(json);
            return (entries.Count == 0 ? State.NoNotes : State.Notes, entries);
        }
        catch (Exception ex)
        {
            // The message names the failure without the contents.
            Log.Write("read failed (" + ex.GetType().Name + ")");
            // Every exception ends here, including a JSON root that is not an array, because
            // EnumerateArray throws in that case.
            return (State.Unreadable, []);
        }
    }

    internal static List<Entry> Entries(byte[] json)
    {
        using var doc = JsonDocument.Parse(json);
        // Maps each stack id to the index of its Entry in entries. The indices stay valid because
        // entries is only appended to until the final sort.
        var newest = new Dictionary<Guid, int>();
        var entries = new List<Entry>();
        foreach (var n in doc.RootElement.EnumerateArray())
        {
            // Non-object elements and notes flagged isBoard are skipped entirely, so they add no
            // flaps.
            if (n.ValueKind != JsonValueKind.Object || Bool(n, "isBoard")) continue;
            if (!Guid.TryParse(Str(n, "id"), out var id)) continue;
            // A note without a parsable stackID forms its own stack, keyed by its own id.
            var stack = Guid.TryParse(Str(n, "stackID"), out var s) ? s : id;
            // A missing or non-numeric updatedAt counts as 0, so such stacks sort last.
            var time = n.TryGetProperty("updatedAt", out var u) && u.ValueKind == JsonValueKind.Number
                ? u.GetDouble() : 0;
            // Later notes of a stack only raise the count and keep the largest time. For example,
            // notes of one stack at 5, 9 and 7 give one entry with Flaps 3 and Updated 9, whose
            // id, title and colour come from the first of them in array order.
            if (newest.TryGetValue(stack, out var at))
            {
                var held = entries[at];
                entries[at] = held with { Flaps = held.Flaps + 1, Updated = Math.Max(held.Updated, time) };
                continue;
            }
            var isPrivate = Bool(n, "isPrivate");
            var hex = Str(n, "colorHex");
            // Anything other than '#' followed by six hex digits falls back to the default colour,
            // which keeps the parsing in SolidPng within range.
            var colour = hex != null && IsHex(hex) ? hex : "#FFEA75";
            // A private note shows no title. Otherwise the title, or the first non-empty line of the text,
            // at most 120 characters.
            var title = "";
            if (!isPrivate)
            {
                title = (Str(n, "title") ?? "").Trim();
                if (title.Length == 0)
                    title = (Str(n, "text") ?? "").Split('\n')
                                                  .Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
                // The cut counts UTF-16 code units, so a longer title keeps its first 120.
                if (title.Length > 120) title = title[..120];
            }
            newest[stack] = entries.Count;
            entries.Add(new Entry(id, title, colour, isPrivate, 1, time));
        }
        // Stacks are ordered by their largest updatedAt, newest first. OrderByDescending is
        // stable, so stacks with equal times keep their file order.
        return entries.OrderByDescending(e => e.Updated).ToList();
    }

    static string? Str(JsonElement n, string key)
        => n.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

    static bool Bool(JsonElement n, string key)
        => n.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.True;

    /// <summary>
    /// Accepts upper- and lower-case hex digits. The length check rejects short forms such as
    /// "#FFF".
    /// </summary>
    static bool IsHex(string c) => c.Length == 7 && c[0] == '#' && c[1..].All(Uri.IsHexDigit);

    /// <summary>
    /// "small" gives 2 rows and "medium" 4; any other string, including "large", gives 8.
    /// </summary>
    public static int Rows(string size) => size == "small" ? 2 : size == "medium" ? 4 : 8;

    static JsonObject Execute(string verb, Guid? note = null)
    {
        var action = new JsonObject { ["type"] = "Action.Execute", ["verb"] = verb };
        // The note id travels as an upper-case GUID string under data.note. Without a note, the
        // action carries no data at all.
        if (note is { } n) action["data"] = new JsonObject { ["note"] = n.ToString().ToUpperInvariant() };
        return action;
    }

    /// <summary>The card for one state and size.</summary>
    public static string Build(State state, IReadOnlyList<Entry> entries, string size)
    {
        var body = new JsonArray();
        var small = size == "small";
        switch (state)
        {
            case State.Notes:
                // Take caps the list at the row limit, so fewer notes simply give fewer rows.
                foreach (var e in entries.Take(Rows(size))) body.Add(Row(e, small));
                break;
            case State.NoNotes:
                body.Add(Message(Loc.L("No notes yet"), Loc.L("Tap to open TackNote."), small));
                break;
            case State.NeverOpened:
                body.Add(Message(Loc.L("Open TackNote once"),
                                 Loc.L("Your notes show up here after that."), small));
                break;
            // Reached only by Unreadable, which shows the app name and no New Note button.
            default:
                body.Add(Message("TackNote", Loc.L("Tap to open TackNote."), small));
                break;
        }

        var card = new JsonObject
        {
            ["type"] = "AdaptiveCard",
            ["version"] = "1.5",
            ["body"] = body,
            ["selectAction"] = Execute("board"),
        };
        // The New Note action appears on every size except small, in every state except
        // Unreadable.
        if (!small && state != State.Unreadable)
        {
            var plus = Execute("new");
            plus["title"] = Loc.L("New Note");
            card["actions"] = new JsonArray { plus };
        }
        // The rtl property is added only for right-to-left languages and is left out otherwise.
        if (Loc.RightToLeft) card["rtl"] = true;
        return card.ToJsonString();
    }

    /// <summary>One row: a colour bar, then the title and, beyond small, the flap count.</summary>
    static JsonObject Row(Entry e, bool small)
    {
        var bar = new JsonObject
        {
            ["type"] = "Image",
            ["url"] = SolidPng(e.Colour),
            ["width"] = e.Private ? "56px" : "8px",
            ["height"] = small ? "28px" : "24px",
            ["altText"] = "",
        };
        var columns = new JsonArray
        {
            new JsonObject { ["type"] = "Column", ["width"] = "auto", ["verticalContentAlignment"] = "center",
                             ["items"] = new JsonArray { bar } },
        };
        if (!e.Private)
        {
            columns.Add(new JsonObject
            {
                ["type"] = "Column", ["width"] = "stretch", ["verticalContentAlignment"] = "center",
                ["items"] = new JsonArray { new JsonObject
                {
                    ["type"] = "TextBlock",
                    ["text"] = e.Title.Length > 0 ? e.Title : Loc.L("Empty note"),
                    ["wrap"] = false,
                    ["maxLines"] = 1,
                } },
            });
            // The flap count column appears only for stacks of two or more notes, and never on the
            // small size.
            if (e.Flaps > 1 && !small)
                columns.Add(new JsonObject
                {
                    ["type"] = "Column", ["width"] = "auto", ["verticalContentAlignment"] = "center",
                    ["items"] = new JsonArray { new JsonObject
                    {
                        ["type"] = "TextBlock",
                        ["text"] = Loc.Plural("{0} flaps", e.Flaps),
                        ["isSubtle"] = true,
                        ["size"] = "small",
                        ["wrap"] = false,
                    } },
                });
        }
        return new JsonObject
        {
            ["type"] = "ColumnSet",
            ["columns"] = columns,
            ["spacing"] = "small",
            ["selectAction"] = Execute("open", e.Id),
        };
    }

    static JsonObject Message(string title, string detail, bool small) => new()
    {
        ["type"] = "Container", ["verticalContentAlignment"] = "center",
        ["items"] = new JsonArray
        {
            new JsonObject { ["type"] = "TextBlock", ["text"] = title, ["weight"] = "bolder",
                             ["wrap"] = true, ["size"] = small ? "default" : "medium" },
            new JsonObject { ["type"] = "TextBlock", ["text"] = detail, ["isSubtle"] = true, ["wrap"] = true },
        },
    };

    // --- A solid-colour PNG as a data URI: 8x8 RGB, zlib-deflated scanlines, CRCs over each chunk.

    static string SolidPng(string hex)
    {
        hex = hex.TrimStart('#');
        // This expects six hex digits after the '#', as IsHex ensures; each pair is parsed in base
        // 16.
        byte r = Convert.ToByte(hex[..2], 16), g = Convert.ToByte(hex[2..4], 16), b = Convert.ToByte(hex[4..6], 16);
        var raw = new MemoryStream();
        for (int y = 0; y < 8; y++)
        {
            // Each scanline starts with filter byte 0 and then holds 8 RGB pixels, making 25 bytes
            // a row and 200 in all.
            raw.WriteByte(0);
            for (int x = 0; x < 8; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); }
        }
        var deflated = new MemoryStream();
        // The zlib stream must be disposed before deflated is read, so that its final block and
        // checksum get written. leaveOpen keeps deflated usable after that.
        using (var z = new ZLibStream(deflated, CompressionLevel.Optimal, leaveOpen: true))
            z.Write(raw.ToArray());
        var png = new MemoryStream();
        png.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
        Chunk(png, "IHDR", [0, 0, 0, 8, 0, 0, 0, 8, 8, 2, 0, 0, 0]);
        Chunk(png, "IDAT", deflated.ToArray());
        Chunk(png, "IEND", []);
        return "data:image/png;base64," + Convert.ToBase64String(png.ToArray());
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var tag = Encoding.ASCII.GetBytes(type);
        s.Write(BE((uint)data.Length)); s.Write(tag); s.Write(data);
        // The CRC covers the type tag and the data but not the length, as PNG defines. Both the
        // length and the CRC are written big-endian.
        s.Write(BE(Crc([.. tag, .. data])));
    }

    static byte[] BE(uint v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];

    /// <summary>
    /// A bitwise CRC-32 over the reflected polynomial: it starts at all ones and is inverted at the
    /// end, as PNG chunk CRCs require.
    /// </summary>
    static uint Crc(byte[] d)
    {
        uint crc = 0xFFFFFFFF;
        foreach (var b in d)
        {
            crc ^= b;
            for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Microsoft.UI.Xaml;
using Board;

namespace TackNote;

/// <summary>
/// All user-facing UI text comes from here.
///
/// Strings/&lt;lang&gt;.json, embedded in the assembly, maps the exact English sentence to the
/// chosen language's one.
///
/// Call sites stay <code>Loc.Localize("exact English")</code>. Missing from the table means the
/// English passes through: a new string shows up already in English, translatable later just
/// by adding a line. Placeholders use {0} {1}... instead of $"" interpolation: simple and
/// languages keep their word order.
/// </summary>
public static class Loc
{
    /// <summary>Supported culture codes, one JSON table each.</summary>
    public static readonly string[] Languages =
        { "en", "he", "ko", "zh-Hans", "ja", "fr", "de", "it", "es", "pt-BR", "pt-PT", "uk", "nb", "sv", "nl", "ru", "ar", "zh-Hant", "tr" };

    /// <summary>Each language's own name, for the picker.</summary>
    public static readonly Dictionary<string, string> NativeNames = new()
    {
        ["en"] = "English",
        ["he"] = "עברית",
        ["ko"] = "한국어",
        ["zh-Hans"] = "简体中文",
        ["ja"] = "日本語",
        ["fr"] = "Français",
        ["de"] = "Deutsch",
        ["it"] = "Italiano",
        ["es"] = "Español",
        ["pt-BR"] = "Português (Brasil)",
        ["pt-PT"] = "Português (Portugal)",
        ["uk"] = "Українська",
        ["nb"] = "Norsk",
        ["sv"] = "Svenska",
        ["nl"] = "Nederlands",
        ["ru"] = "Русский",
        ["ar"] = "العربية",
        ["zh-Hant"] = "繁體中文",
        ["tr"] = "Türkçe",
    };

    public static string Language { get; private set; } = "en";
    static Dictionary<string, JsonElement> _table = new();

    // RightToLeft is true for Hebrew and Arabic.
    public static bool RightToLeft => Language == "he" || Language == "ar";

    /// <summary>Which way the UI flows.</summary>
    public static FlowDirection Flow => RightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

    // Order: TACKNOTE_LANG, then --lang, then the Language pref; any of them overrides the OS language,
    // and all go through Match() ("he-IL" still gets "he").
    // Anything unsupported falls back to the OS language, then English.
    public static void Init(string[] args)
    {
        string? want = Environment.GetEnvironmentVariable("TACKNOTE_LANG");
        int i = Array.IndexOf(args, "--lang");
        // A set environment variable wins even when it names no supported language. In that case
        // --lang and the pref are ignored and the OS language decides.
        if (string.IsNullOrEmpty(want) && i >= 0 && i + 1 < args.Length) want = args[i + 1];
        if (string.IsNullOrEmpty(want)) want = Prefs.Current.Language;              // the user's own pick, sticks

        // This runs before the culture overrides below, so the OS fallback still reads the system
        // UI culture.
        Load(Match(want) ?? Match(CultureInfo.CurrentUICulture.Name) ?? "en");

        // An explicit pick also sets the thread cultures and the app's primary language override.
        if (!string.IsNullOrEmpty(want) && Match(want) is { } applang)
        {
            try
            {
                // A culture the runtime does not know is skipped silently. The loaded table and
                // the override below still apply.
                var ci = CultureInfo.GetCultureInfo(applang);
                CultureInfo.DefaultThreadCurrentUICulture = ci;
                CultureInfo.DefaultThreadCurrentCulture = ci;
                CultureInfo.CurrentUICulture = ci;
                CultureInfo.CurrentCulture = ci;
            }
            catch (CultureNotFoundException) { }
            // The override can throw outside a packaged context, so failures are logged and
            // startup continues.
            try { Microsoft.Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = applang; }
            catch (Exception ex) { Logger.WriteLine("Loc: language override failed: " + ex.Message); }
        }

        // After an explicit pick, CurrentUICulture already holds the picked culture, so "os" shows
        // that culture rather than the system one.
        Logger.WriteLine($"Loc: language = {Language} (os {CultureInfo.CurrentUICulture.Name}, override {(string.IsNullOrEmpty(want) ? "none" : want)}, {_table.Count} strings)");
    }

    // The closest supported code for a culture name, walking up its parents ("he-IL" → "he").
    // null when nothing is close.
    public static string? Match(string? name)
    {
        if (string.IsNullOrWhiteSpace(name)) return null;
        try
        {
            // Names the runtime rejects throw CultureNotFoundException, which is caught below and
            // returns null.
            var c = CultureInfo.GetCultureInfo(name.Trim());
            // The walk ends at the invariant culture, whose Name is empty.
            while (!string.IsNullOrEmpty(c.Name))
            {
                var exact = Languages.FirstOrDefault(l => l.Equals(c.Name, StringComparison.OrdinalIgnoreCase));
                if (exact != null) return exact;
                if (c.Name.Equals("zh-TW", StringComparison.OrdinalIgnoreCase)) return "zh-Hant";
                if (c.Name.Equals("zh-CN", StringComparison.OrdinalIgnoreCase)) return "zh-Hans";
                if (c.Name.Equals("no", StringComparison.OrdinalIgnoreCase)) return "nb";
                c = c.Parent;                                                       // "he-IL" → "he"
            }
        }
        catch (CultureNotFoundException) { return null; }
        return null;
    }

    // The chosen language's table, keyed by the English sentence.
    public static void Load(string lang)
    {
        Language = lang;
        // The table is reset before the resource lookup. A missing resource therefore leaves
        // Language set but the table empty, so every string passes through in English.
        _table = new();
        // The resource name is built from the code as is, for example "pt-BR" gives
        // TackNote.Strings.pt-BR.json.
        using var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("TackNote.Strings." + lang + ".json");
        if (s == null) { Logger.WriteLine("Loc: missing Strings/" + lang); return; }
        using var doc = JsonDocument.Parse(s);
        // Clone is required because the JsonDocument is disposed at the end of this method, and
        // uncloned elements would still point into its released buffer.
        foreach (var p in doc.RootElement.EnumerateObject()) _table[p.Name] = p.Value.Clone();
    }

    /// <summary>The English sentence as the current language has it. Missing translation shows the English.</summary>
    public static string Localize(string english)
    {
        // Only a non-empty JSON string counts as a translation. Plural objects, nulls and "" all
        // fall back to the English key.
        if (_table.TryGetValue(english, out var v) && v.ValueKind == JsonValueKind.String && v.GetString() is { Length: > 0 } s)
            return s;
        return english;
    }

    /// <summary>Same, with {0} {1}... placeholders filled in afterwards, the way each language still wants the word order.</summary>
    public static string Localize(string english, params object[] args)
    {
        string t = Localize(english);
        // Numbers and dates in args are formatted with the current culture, which Init may have
        // switched to the picked language.
        try { return string.Format(CultureInfo.CurrentCulture, t, args); }
        catch (FormatException)
        {
            Logger.WriteLine($"Loc: placeholder mismatch in {Language}: \"{english}\"");
            // The fallback formats the English literal. If the English itself disagrees with args,
            // this second Format throws out of Localize.
            return string.Format(CultureInfo.InvariantCulture, english, args);              // fall back to English
        }
    }

    /// <summary>
    /// Plural-aware (CLDR): the english literal is the fallback format. A translation is
    /// either a plain string (used as is) or an object keyed by
    /// plural category; a category that is missing falls back to "other". Category rules come
    /// from <see cref="Category"/>. The count is {0}, the extra values follow it.
    /// </summary>
    public static string Plural(string english, int n, params object[] more)
    {
        // The count is always argument 0. For example, Plural("{0} notes in {1}", 3, "Inbox")
        // formats with [3, "Inbox"].
        var args = new object[] { n }.Concat(more).ToArray();
        string fmt = english;
        if (_table.TryGetValue(english, out var v) && v.ValueKind == JsonValueKind.Object)
        {
            // The exact category is tried first, then "other". A form that is neither a JSON
            // string nor null makes GetString throw, and nothing here catches that.
            if (v.TryGetProperty(Category(Language, n), out var form) ||
                v.TryGetProperty("other", out form))
                fmt = form.GetString() ?? english;
        }
        else fmt = Localize(english);
        try { return string.Format(CultureInfo.CurrentCulture, fmt, args); }
        catch (FormatException)
        {
            Logger.WriteLine($"Loc: plural placeholder mismatch in {Language}: \"{english}\"");
            // As in Localize, a mismatched English literal throws here uncaught.
            return string.Format(CultureInfo.InvariantCulture, english, args);
        }
    }

    // CLDR plural category. Abs() so a negative count picks the same form as its positive.
    public static string Category(string lang, int n)
    {
        // Math.Abs throws OverflowException for int.MinValue, so that count can never be
        // formatted.
        int a = Math.Abs(n), m10 = a % 10, m100 = a % 100;
        switch (lang)
        {
            case "ja": case "ko": case "zh-Hans": case "zh-Hant":                // one form for every count
                return "other";
            case "fr": case "pt-BR":                                             // 0 counts as singular too
                return a <= 1 ? "one" : "other";
            case "ru": case "uk":                                                 // one / few / many by the last digits
                if (m10 == 1 && m100 != 11) return "one";
                if (m10 >= 2 && m10 <= 4 && (m100 < 12 || m100 > 14)) return "few";
                return "many";
            case "ar":                                                            // zero / one / two / few / many / other
                if (a == 0) return "zero";
                if (a == 1) return "one";
                if (a == 2) return "two";
                if (m100 >= 3 && m100 <= 10) return "few";
                if (m100 >= 11 && m100 <= 99) return "many";
                return "other";
            default:
                return a == 1 ? "one" : "other";                                    // anything else: plain English rule
        }
    }

    /// <summary>The site address for &lt;path&gt;, with the language folded in when not English.</summary>
    public static string SiteUrl(string path) => Language == "en" ? "https://tacknote.com/" + path : "https://tacknote.com/" + Language + "/" + path;

    // One short time for all list rows, in the culture's own short-time pattern.
    public static string ShortTime(DateTime t) => t.ToString("t", CultureInfo.CurrentCulture);

    // The culture's abbreviated day name, for dates within the coming week.
    public static string ShortWeekday(DateTime t) => t.ToString("ddd", CultureInfo.CurrentCulture);
}

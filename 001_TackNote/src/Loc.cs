using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace TackNote;

/// <summary>The user's saved settings, read from prefs.json, where the app saves them, in the data folder.</summary>
internal sealed class Prefs
{
    /// <summary>Loaded once per process, so every window reads the same snapshot.</summary>
    public static Prefs Current { get; } = Load();

    public string? Language { get; set; }

    private static Prefs Load()
    {
        try
        {
            var path = Path.Combine(Widget.Card.DataDir, "prefs.json");
            // No settings file yet is the normal first run, so it gives empty preferences.
            if (!File.Exists(path)) return new();
            using var doc = JsonDocument.Parse(File.ReadAllText(path));
            // Only a string "language" counts; a missing key, null or number leaves the language
            // unset.
            return new() { Language = doc.RootElement.TryGetProperty("language", out var l) && l.ValueKind == JsonValueKind.String
                ? l.GetString() : null };
        }
        catch { return new(); }   // a settings file we can't read is a setting we don't have — never an excuse to fail
    }
}

/// <summary>
/// Localization from per-language JSON tables embedded in the assembly.
///
/// Strings stay as the English literals they always were; Loc.L takes that literal and returns the current
/// language's, falling back to it. A missing or broken table therefore shows English — it never breaks.
/// </summary>
public static class Loc
{
    public static string Language { get; private set; } = "en";

    /// <summary>The language tags a table is shipped for.</summary>
    public static readonly string[] Languages =
        ["en", "ar", "bn", "de", "es", "fr", "hi", "it", "ja", "ko", "nl", "pl", "pt-BR", "ru", "tr", "uk", "ur", "zh-Hans", "zh-Hant"];

    /// <summary>Each language's name in that language.</summary>
    public static readonly Dictionary<string, string> NativeNames = new()
    {
        ["en"] = "English", ["ar"] = "العربية", ["bn"] = "বাংলা", ["de"] = "Deutsch", ["es"] = "Español",
        ["fr"] = "Français", ["hi"] = "हिन्दी", ["it"] = "Italiano", ["ja"] = "日本語", ["ko"] = "한국어",
        ["nl"] = "Nederlands", ["pl"] = "Polski", ["pt-BR"] = "Português (Brasil)", ["ru"] = "Русский",
        ["tr"] = "Türkçe", ["uk"] = "Українська", ["ur"] = "اردو", ["zh-Hans"] = "简体中文", ["zh-Hant"] = "繁體中文",
    };

    /// <summary>Arabic and Urdu read right-to-left.</summary>
    public static bool RightToLeft => Language is "ar" or "ur";

    private static Dictionary<string, JsonElement> _table = new();

    /// <summary>The TACKNOTE_LANG variable first, then --lang, then the saved setting, then the Windows UI
    /// language, then English.</summary>
    public static void Init(string[] args)
    {
        var explicitRequest = Environment.GetEnvironmentVariable("TACKNOTE_LANG");
        var i = Array.IndexOf(args, "--lang");
        // The environment variable wins; --lang is read only when it is unset and a value actually
        // follows the flag.
        if (string.IsNullOrEmpty(explicitRequest) && i >= 0 && i + 1 < args.Length) explicitRequest = args[i + 1];
        if (string.IsNullOrEmpty(explicitRequest)) explicitRequest = Prefs.Current.Language;

        // The system language is matched here, before the culture is overridden below, so it is
        // still the Windows one.
        Load(Match(explicitRequest) ?? Match(CultureInfo.CurrentUICulture.Name) ?? "en");

        // An explicitly chosen language also becomes the process's culture, so formatting and resource
        // lookups follow it.
        if (Match(explicitRequest) is { } applied)
        {
            try
            {
                var info = CultureInfo.GetCultureInfo(applied);
                // The Default* setters cover threads started later, and the Current* setters cover
                // this one.
                CultureInfo.DefaultThreadCurrentUICulture = info;
                CultureInfo.DefaultThreadCurrentCulture = info;
                CultureInfo.CurrentUICulture = info;
                CultureInfo.CurrentCulture = info;
            }
            catch (CultureNotFoundException) { }
        }
        Log.Write($"loc: {Language} (Windows {CultureInfo.CurrentUICulture.Name}{(string.IsNullOrEmpty(explicitRequest) ? "" : ", chosen " + explicitRequest)}), {_table.Count} strings");
    }

    /// <summary>BCP-47 → one of our tables: exact, then each parent ("fr-CA" → "fr"), with "pt" mapping to
    /// pt-BR and "zh" to zh-Hans.</summary>
    public static string? Match(string? name)
    {
        if (string.IsNullOrWhiteSpace(name)) return null;
        CultureInfo c;
        // Unknown or malformed tags give no match instead of throwing, so any bad request falls
        // through to the next source.
        try { c = CultureInfo.GetCultureInfo(name.Trim()); } catch (CultureNotFoundException) { return null; }
        // The parent chain ends at the invariant culture, whose name is empty. For example,
        // "fr-CA" gives "fr", and "pt-PT" reaches "pt" and so gives pt-BR.
        for (var x = c; !string.IsNullOrEmpty(x.Name); x = x.Parent)
        {
            var hit = Languages.FirstOrDefault(l => l.Equals(x.Name, StringComparison.OrdinalIgnoreCase));
            if (hit is not null) return hit;
            // Bare "pt" and "zh" have no table of their own, so they are mapped once the
            // exact-match lookup has missed.
            if (x.Name.Equals("pt", StringComparison.OrdinalIgnoreCase)) return "pt-BR";
            if (x.Name.Equals("zh", StringComparison.OrdinalIgnoreCase)) return "zh-Hans";
        }
        return null;
    }

    /// <summary>Loads one language's table.</summary>
    public static void Load(string lang)
    {
        // Language and the empty table are set before the lookup, so a missing resource still
        // leaves a consistent English fallback.
        Language = lang;
        _table = new();
        using var s = Assembly.GetExecutingAssembly().GetManifestResourceStream($"Strings.{lang}.json");
        if (s is null) { Log.Write($"loc: no table for {lang}"); return; }
        using var doc = JsonDocument.Parse(s);
        foreach (var p in doc.RootElement.EnumerateObject())
            _table[p.Name] = p.Value.Clone();               // value is a string, or a plural object that Plural() reads
    }

    /// <summary>The translation, or the English itself when there is none.</summary>
    public static string L(string english)
        => _table.TryGetValue(english, out var v) && v.ValueKind == JsonValueKind.String && v.GetString() is { Length: > 0 } s ? s : english;

    public static string L(string english, params object[] args)
    {
        var f = L(english);
        // The translation's placeholders may not match the arguments. If so, the English pattern
        // is formatted instead.
        try { return string.Format(CultureInfo.CurrentCulture, f, args); }
        catch (FormatException) { Log.Write($"loc: bad placeholders in {Language} for \"{english}\""); return string.Format(CultureInfo.InvariantCulture, english, args); }
    }

    /// <summary>Picks the plural form for n from the key's object entry, falling back to "other" and then to the
    /// English. n is the first format argument.</summary>
    public static string Plural(string english, int n, params object[] more)
    {
        // The count always becomes {0}, and any extra arguments follow as {1}, {2} and so on.
        object[] args = [n, .. more];
        var form = english;
        // A plain string entry is ignored here, so the English pattern is used as it stands.
        if (_table.TryGetValue(english, out var v) && v.ValueKind == JsonValueKind.Object
            && (v.TryGetProperty(Category(Language, n), out var chosen) || v.TryGetProperty("other", out chosen)))
            form = chosen.GetString() ?? english;
        try { return string.Format(CultureInfo.CurrentCulture, form, args); }
        catch (FormatException) { Log.Write($"loc: bad plural in {Language} for \"{english}\""); return string.Format(CultureInfo.InvariantCulture, english, args); }
    }

    /// <summary>Which plural category a count falls in for a given language.</summary>
    public static string Category(string lang, int n)
    {
        // The sign is dropped, so -1 falls in the same category as 1.
        var a = Math.Abs(n); var mod10 = a % 10; var mod100 = a % 100;
        switch (lang)
        {
            case "ja": case "ko": case "zh-Hans": case "zh-Hant":
                return "other";
            case "fr": case "hi": case "bn": case "pt-BR":
                // These languages put 0 in "one" too.
                return a is 0 or 1 ? "one" : "other";
            case "ru": case "uk":
                // For example, 21 is "one", 22 is "few", and 11, 12 and 25 are "many".
                return mod10 == 1 && mod100 != 11 ? "one"
                     : mod10 is >= 2 and <= 4 && mod100 is < 12 or > 14 ? "few"
                     : "many";
            case "pl":
                // Polish uses "one" only for exactly 1, so 21 is "many" while 22 is "few".
                return a == 1 ? "one"
                     : mod10 is >= 2 and <= 4 && mod100 is < 12 or > 14 ? "few"
                     : "many";
            case "ar":
                // For example, 103 is "few", 111 is "many", and 100 and 102 are "other".
                return a == 0 ? "zero" : a == 1 ? "one" : a == 2 ? "two"
                     : mod100 is >= 3 and <= 10 ? "few" : mod100 is >= 11 and <= 99 ? "many" : "other";
            default:
                return a == 1 ? "one" : "other";
        }
    }

    /// <summary>A link to a page of the site, under the language's own path, with English at the root.</summary>
    public static string SiteUrl(string path) => Language == "en" ? $"https://notes.example/{path}" : $"https://notes.example/{Language}/{path}";

    /// <summary>A time in the current culture's short time format.</summary>
    public static string ShortTime(DateTime t) => t.ToString("t", CultureInfo.CurrentCulture);
}

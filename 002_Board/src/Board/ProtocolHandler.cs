using System;
using System.IO;
using System.Threading.Tasks;
using App.Resources;
using Microsoft.Win32;

namespace Board;

/// <summary>
/// Licence-Auto-Import via <c>tacknote://</c>-Links.
/// Die App ist von aussen (Website) nicht zuverlaessig aufrufbar bzw. gestartet,
/// deshalb wird das URL-Schema fest in der Registry des Nutzers registriert
/// (HKCU → installationsfrei, kein Admin noetig).
/// </summary>
internal static class ProtocolHandler
{
    public const string Scheme = "tacknote";

    private static string PendingPath =>
        Path.Combine(NoteStore.Dir, "license.pending");

    /// <summary>
    /// Registriert <c>tacknote://</c> fuer den aktuellen Nutzer.
    /// Nur im Installationsbetrieb (nicht im Portable-/Entwicklungslauf),
    /// damit kein Eintrag auf einen fluechtigen Pfad zeigt.
    /// </summary>
    public static void RegisterProtocol()
    {
        // A non-installed run returns here, so no registry entry points at a temporary or
        // development path.
        if (!Shell.AppUpdater.IsInstalled) return;
        var exe = Environment.ProcessPath;
        if (exe is null) return;

        try
        {
            // HKCU\Software\Classes is per-user, so writing the scheme here needs no admin rights;
            // an existing key is reopened and overwritten.
            using var k = Registry.CurrentUser.CreateSubKey($@"Software\Classes\{Scheme}");
            k.SetValue("", "URL:TackNote Import");
            // An empty "URL Protocol" value is what marks this class as a URL scheme for the
            // shell.
            k.SetValue("URL Protocol", "");
            using var ic = k.CreateSubKey(@"shell\open\command");
            // Both the exe path and %1 are quoted so paths with spaces and the full link arrive as
            // one argument each.
            ic.SetValue("", $"\"{exe}\" \"%1\"");
        }
        catch (Exception ex)
        {
            // Registration failure is only logged; the app keeps running without the link handler.
            Logger.WriteLine("license-handler register failed: " + ex.Message + StringTable.CachedString124());
        }
    }

    /// <summary>
    /// Zieht den Key aus einer <c>tacknote://</c>-Aktivierungs-URI.
    /// <c>null</c>, wenn es keine passende URI ist oder kein Key enthalten ist.
    /// </summary>
    public static string ExtractToken(string? uri)
    {
        if (uri is null) return null;
        if (!Uri.TryCreate(uri.Trim(), UriKind.Absolute, out var u)) return null;
        if (!u.Scheme.Equals(Scheme, StringComparison.OrdinalIgnoreCase)) return null;
        // Manche Browser-Implementierungen normalisieren einen leeren Pfad auf "/" –
        // Host ist daher verlässlich, Fallback nur als Absicherung für abweichende Browser.
        var host = u.Host.Length > 0 ? u.Host : u.AbsolutePath.Trim('/');
        if (host.ToLowerInvariant() != StringTable.CachedString126()) return null;

        // Only the first parameter with the matching name counts; an empty value yields null
        // rather than trying later duplicates.
        foreach (var part in u.Query.TrimStart('?').Split('&'))
        {
            var kv = part.Split('=', 2);
            if (kv.Length != 2 || kv[0] != StringTable.CachedString127()) continue;
            var key = Uri.UnescapeDataString(kv[1]).Trim();
            return key.Length > 0 ? key : null;
        }
        return null;
    }

    /// <summary>
    /// Ordnet eine <c>tacknote://</c>-URI einem der bekannten Ziele zu.
    /// <c>null</c>, wenn keines passt.
    /// </summary>
    public static (string Host, Guid? LicenseId)? ParseTarget(string? uri)
    {
        if (uri is null) return null;
        if (!Uri.TryCreate(uri.Trim(), UriKind.Absolute, out var u)) return null;
        if (!u.Scheme.Equals(Scheme, StringComparison.OrdinalIgnoreCase)) return null;
        var host = u.Host.Length > 0 ? u.Host : u.AbsolutePath.Trim('/');
        host = host.ToLowerInvariant();
        if (host != StringTable.CachedString128() && host != StringTable.CachedString129())
        {
            if (host != StringTable.CachedString130()) return null;

            // The first value that parses as a Guid wins; parameters that fail to parse are
            // skipped.
            foreach (var part in u.Query.TrimStart('?').Split('&'))
            {
                var kv = part.Split('=', 2);
                if (kv.Length != 2 || kv[0] != StringTable.CachedString131()) continue;
                if (Guid.TryParse(Uri.UnescapeDataString(kv[1]), out var licenseId))
                    return (StringTable.CachedString130(), licenseId);
            }
            // A matching host without a usable Guid still maps to a target, just without a licence
            // id.
            return (StringTable.CachedString129(), null);
        }
        return (host, null);
    }

    /// <summary>Merkt sie sich bis zur naechsten App-Instanz.</summary>
    public static void SavePendingLink(string key)
    {
        // Overwrites any earlier pending link, so only the latest one survives until the next
        // launch.
        try { File.WriteAllText(PendingPath, key); } catch { /* nicht fatal */ }
    }

    /// <summary>Entnimmt den gemerkten Link (und loescht die Datei).</summary>
    public static string TakePendingLink()
    {
        try
        {
            if (!File.Exists(PendingPath)) return null;
            var k = File.ReadAllText(PendingPath);
            // Deleting right after reading makes the link one-shot; if the delete throws, null is
            // returned even though the text was read.
            File.Delete(PendingPath);
            return k;
        }
        catch { return null; }
    }

    /// <summary>
    /// Aktiviert nach Rueckfrage den importierten Key und meldet das Ergebnis.
    /// </summary>
    public static async Task HandleLinkAsync(string link, Action showLicense)
    {
        var key = ExtractToken(link);
        if (key is null)
        {
            Logger.WriteLine("license import: keine gültige tacknote://activate-URI");
            return;
        }
        Logger.WriteLine($"license import: verify status {Licensing.Status}");
        // An already valid licence is never replaced by a link; the user only gets a toast.
        if (Licensing.Status == Licensing.LicenseStatus.Licensed)
        {
            ToastPopup.Show(TackNote.Loc.Localize(StringTable.CachedString1696()), null, null, 6);
            return;
        }

        // Only the last four characters are shown in the prompt, e.g. "ABCD-1234" shows "1234";
        // keys of four or fewer show whole.
        var tail = key.Length > 4 ? key[^4..] : key;
        var choice = await DialogPrompts.ChoicePrompt(TackNote.Loc.Localize(StringTable.CachedString1697()),
            TackNote.Loc.Localize(StringTable.CachedString1698(), new object[] { tail }),
            new[] { TackNote.Loc.Localize(StringTable.CachedString617()), TackNote.Loc.Localize(StringTable.CachedString156()) },
            false);
        // Anything but the first button, including dismissing the dialog, cancels without
        // activating.
        if (!choice.HasValue || choice.Value.Item1 != 0) return;

        var r = await Licensing.ActivateAsync(key, null);
        Logger.WriteLine(StringTable.CachedString1699() + r.Ok);
        if (r.Ok)
            ToastPopup.Show(TackNote.Loc.Localize(StringTable.CachedString1700()), null, null, 6);
        else
            ToastPopup.Show(r.Message, TackNote.Loc.Localize(StringTable.CachedString1701()), showLicense, 15);
    }
}

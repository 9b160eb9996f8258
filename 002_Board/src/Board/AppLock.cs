using Shell;
using TackNote;
using Windows.Security.Credentials.UI;

namespace Board;

/// <summary>
/// Private notes stay locked until the user passes Windows Hello, or the Windows
/// credential prompt where Hello is unavailable. A successful prompt unlocks for
/// the session, or for the configured number of minutes. Fail-closed: any error
/// or refusal keeps the notes locked.
/// </summary>
internal static class AppLock
{
    // When the session unlock expires. Never, when the pref says indefinitely.
    private static DateTime Until => Prefs.Current.UnlockMinutes > 0
        ? DateTime.UtcNow.AddMinutes(Prefs.Current.UnlockMinutes) : DateTime.MaxValue;
    /// <summary>
    /// MinValue makes Unlocked false at startup, so every session begins locked.
    /// </summary>
    private static DateTime _unlockedUntil = DateTime.MinValue;

    public static bool Unlocked => DateTime.UtcNow < _unlockedUntil;
    public static bool IsNoteLocked(Note n) => n.IsPrivate && !Unlocked;

    /// <summary>Re-lock everything. The next open of a private note asks again.</summary>
    public static void Lock() => _unlockedUntil = DateTime.MinValue;

    /// <summary>Prompts for Windows Hello, or the credential prompt without it. True =
    /// the session unlock is armed; the caller still opens the note itself. False =
    /// refused, dismissed or failed.</summary>
    public static async Task<bool> RequestUnlockAsync()
    {
        if (Unlocked) return true;
        string message = Loc.Localize("Unlock private notes");
        try
        {
            // Checked on each request, because Hello can become unavailable between calls.
            var availability = await UserConsentVerifier.CheckAvailabilityAsync();
            if (availability == UserConsentVerifierAvailability.Available)
            {
                // Any result other than Verified (cancelled, busy, device missing) counts as
                // refusal.
                if (await UserConsentVerifierInterop.RequestVerificationForWindowAsync(WindowInterop.GetActiveWindow(), message)
                       != UserConsentVerificationResult.Verified) return false;
            }
            else
            {
                // Hello unavailable: fall back to the Windows credential prompt.
                Logger.WriteLine($"Security.Unlock: Hello {availability} — trying credential prompt");
                if (!await CredentialPrompt.PromptForCredentialsAsync(WindowInterop.GetActiveWindow(), message)) return false;
            }
        }
        catch (Exception ex) { Logger.WriteLine("Security.Unlock: " + ex.Message); return false; }
        // The expiry is armed only after one of the prompts succeeds; each exception path returns
        // before this line.
        _unlockedUntil = Until;
        return true;
    }
}

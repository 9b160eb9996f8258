using System;
using System.Collections.Generic;
using App.Resources;
namespace Shell;

/// <summary>
/// Pure decision logic for the store review prompt. No I/O or views here.
/// </summary>
static class ReviewPrompt
{
    public const string ProductId = "YOUR_STORE_PRODUCT_ID";
    public const string StoreUri = "ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID";
    public const string WebUri = "https://app.example/windows";
    public const int MinDaysSinceFirst = 7;
    public const int MinUsedDays = 4;
    public const int MinNotes = 3;
    public const int LaterDays = 120;
    public const int QuietAfterStartSeconds = 60;
    public const int SiteReviewGapDays = 14;
    public const int KeepDays = 8;

    public readonly record struct PromptState(
        DateTime Now,
        DateTime? FirstSeen,          // app first observed
        int UsedDays,                 // stored active-day count
        int Notes,                    // number of notes
        bool TrialExpired,            // trial ran out
        DateTime LaunchedAt,          // when this process started
        bool ModalOpen,               // already handling a modal UI
        bool Recording,               // microphone recording in progress
        string? Answer,                // user's answer, null = not answered yet
        DateTime? AskedAt,                // when "later" was answered (for the 120-day snooze)
        string? AskedVersion,             // the release that prompt was shown for
        string Version,               // the release version currently running
        DateTime? SiteReviewAskedAt) { } // global site prompt cooldown

    public const string Later = "later";
    public const string Never = "never";
    public const string Rated = "rated";

    /// <summary>Returns why no prompt is due now, or null when it may be shown.</summary>
    public static string? BlockingReason(in PromptState c)
    {
        // Answer checks run before every usage check, so a final answer blocks the prompt whatever
        // the other fields hold.
        if (c.Answer == StringTable.CachedString1305() || c.Answer == StringTable.CachedString1362())
        {
            return StringTable.CachedString1363() + c.Answer;
        }
        // A missing AskedAt counts as still snoozed, so this answer never lets the prompt through
        // without a timestamp. The snooze lasts LaterDays: an answer given on day 0 keeps blocking
        // until day 120.
        if (c.Answer == StringTable.CachedString151()
            && (c.AskedAt is not { } asked
                || c.Now - asked < TimeSpan.FromDays(LaterDays)))
        {
            return StringTable.CachedString1364();
        }
        // Even after the snooze ends, the same answer keeps blocking for the release it was given
        // on. Only a different Version lets it through.
        if (c.Answer == StringTable.CachedString151() && c.AskedVersion == c.Version)
        {
            return StringTable.CachedString1365();
        }
        // A null FirstSeen blocks the prompt, the same as a first use less than MinDaysSinceFirst
        // ago.
        if (c.FirstSeen is not { } first || c.Now - first < TimeSpan.FromDays(MinDaysSinceFirst))
        {
            return StringTable.CachedString1366();
        }
        if (c.UsedDays < MinUsedDays)
        {
            return StringTable.CachedString1367();
        }
        if (c.Notes < MinNotes)
        {
            return StringTable.CachedString1368();
        }
        if (c.TrialExpired)
        {
            return StringTable.CachedString1369();
        }
        // With a launch at 10:00:00, the prompt stays blocked until 10:01:00.
        if (c.Now - c.LaunchedAt < TimeSpan.FromSeconds(QuietAfterStartSeconds))
        {
            return StringTable.CachedString1370();
        }
        if (c.ModalOpen)
        {
            return StringTable.CachedString1371();
        }
        if (c.Recording)
        {
            return StringTable.CachedString1372();
        }
        // A null SiteReviewAskedAt means no cooldown applies.
        if (c.SiteReviewAskedAt is { } site
            && c.Now - site < TimeSpan.FromDays(SiteReviewGapDays))
        {
            return StringTable.CachedString1373();
        }
        return null;
    }

    /// <summary>Adds <paramref name="day"/> to the used-days log, keeping it sorted and capped. Returns
    /// whether the log actually changed.</summary>
    public static bool RecordDay(List<string> days, DateTime day)
    {
        string key = day.ToString(StringTable.CachedString143());
        // A duplicate day leaves the list untouched and returns false, so callers can skip saving.
        if (days.Contains(key))
        {
            return false;
        }
        days.Add(key);
        // Ordinal sorting puts the smallest key first. The trim below drops that key, which is the
        // oldest day only if the key format sorts chronologically.
        days.Sort(StringComparer.Ordinal);
        // With KeepDays at 8, a ninth distinct day removes one entry.
        while (days.Count > KeepDays)
        {
            days.RemoveAt(0);
        }
        return true;
    }

    /// <summary>True when the first count is positive and the second is zero.</summary>
    public static bool IsListFinished(int remainingBefore, int remainingAfter) => remainingBefore > 0 && remainingAfter == 0;
}

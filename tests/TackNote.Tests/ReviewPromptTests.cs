using App.Resources;
using Shell;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class ReviewPromptTests
{
    static readonly DateTime Now = new(2025, 6, 1, 12, 0, 0, DateTimeKind.Utc);

    // A state in which every gate is open.
    static ReviewPrompt.PromptState Ready => new(Now, Now.AddDays(-30), 5, 3, false, Now.AddMinutes(-5),
        false, false, null, null, null, "2.0.0", null);

    [Fact]
    public void PromptIsDue_OnlyWhenEveryUsageGateIsOpen()
    {
        Assert.Null(ReviewPrompt.BlockingReason(Ready));
        // A site review asked 15 days ago no longer blocks, while one asked 13 days ago does.
        Assert.Null(ReviewPrompt.BlockingReason(Ready with { SiteReviewAskedAt = Now.AddDays(-15) }));

        Assert.Equal(StringTable.CachedString1366(), ReviewPrompt.BlockingReason(Ready with { FirstSeen = null }));
        // A missing first-seen date blocks just as a recent one does.
        Assert.Equal(StringTable.CachedString1366(), ReviewPrompt.BlockingReason(Ready with { FirstSeen = Now.AddDays(-6) }));
        Assert.Equal(StringTable.CachedString1367(), ReviewPrompt.BlockingReason(Ready with { UsedDays = 3 }));
        Assert.Equal(StringTable.CachedString1368(), ReviewPrompt.BlockingReason(Ready with { Notes = 2 }));
        Assert.Equal(StringTable.CachedString1369(), ReviewPrompt.BlockingReason(Ready with { TrialExpired = true }));
        // A launch 59 seconds ago is too recent, while Ready's five minutes is enough.
        Assert.Equal(StringTable.CachedString1370(), ReviewPrompt.BlockingReason(Ready with { LaunchedAt = Now.AddSeconds(-59) }));
        Assert.Equal(StringTable.CachedString1371(), ReviewPrompt.BlockingReason(Ready with { ModalOpen = true }));
        Assert.Equal(StringTable.CachedString1372(), ReviewPrompt.BlockingReason(Ready with { Recording = true }));
        Assert.Equal(StringTable.CachedString1373(), ReviewPrompt.BlockingReason(Ready with { SiteReviewAskedAt = Now.AddDays(-13) }));
    }

    [Fact]
    public void Answers_FinalOnesBlockForever_LaterSnoozes120DaysAndTheRelease()
    {
        string never = StringTable.CachedString1305(), rated = StringTable.CachedString1362(), later = StringTable.CachedString151();

        // A final answer blocks with the prefix plus the answer itself, even two years after it
        // was asked.
        Assert.Equal(StringTable.CachedString1363() + never, ReviewPrompt.BlockingReason(Ready with { Answer = never }));
        Assert.Equal(StringTable.CachedString1363() + rated, ReviewPrompt.BlockingReason(Ready with { Answer = rated, AskedAt = Now.AddYears(-2) }));

        // The asked version differs from the current "2.0.0", so only the 120-day snooze applies.
        var snoozed = Ready with { Answer = later, AskedVersion = "1.0.0" };
        Assert.Equal(StringTable.CachedString1364(), ReviewPrompt.BlockingReason(snoozed));
        // The snooze still holds at 119 days and lifts at exactly 120.
        Assert.Equal(StringTable.CachedString1364(), ReviewPrompt.BlockingReason(snoozed with { AskedAt = Now.AddDays(-119) }));
        Assert.Null(ReviewPrompt.BlockingReason(snoozed with { AskedAt = Now.AddDays(-120) }));
        // Past the 120 days, being asked on the same release still blocks, with its own reason.
        Assert.Equal(StringTable.CachedString1365(), ReviewPrompt.BlockingReason(snoozed with { AskedAt = Now.AddDays(-200), AskedVersion = "2.0.0" }));
    }

    [Fact]
    public void FreshPrefs_RecordEachUsedDayOnce()
    {
        var saved = StringTable.StringCache[143];
        // Slot 143 is set to a date-only format so that days compare as calendar days. It is
        // restored in finally because the cache is shared.
        StringTable.StringCache[143] = "yyyy-MM-dd";
        try
        {
            var prefs = new Prefs();
            Assert.NotNull(prefs.UsedDays);
            Assert.Empty(prefs.UsedDays);

            Assert.True(ReviewPrompt.RecordDay(prefs.UsedDays, new DateTime(2025, 3, 4, 9, 0, 0)));
            // Another hour on the same calendar day is not recorded again, and RecordDay returns
            // false.
            Assert.False(ReviewPrompt.RecordDay(prefs.UsedDays, new DateTime(2025, 3, 4, 23, 59, 0)));
            Assert.Single(prefs.UsedDays);
        }
        finally { StringTable.StringCache[143] = saved; }
    }

    [Fact]
    public void UsedDays_KeepTheNewestEightInOrder()
    {
        var saved = StringTable.StringCache[143];
        StringTable.StringCache[143] = "yyyy-MM-dd";
        try
        {
            var days = new List<string>();
            // Nine distinct days are added out of order, and each call still returns true. The
            // ninth pushes out the oldest, 1 January.
            foreach (var d in new[] { 9, 3, 12, 1, 5, 8, 2, 11, 10 })
                Assert.True(ReviewPrompt.RecordDay(days, new DateTime(2025, 1, d)));

            Assert.Equal(new[] { 2, 3, 5, 8, 9, 10, 11, 12 }.Select(d => $"2025-01-{d:00}"), days);
        }
        finally { StringTable.StringCache[143] = saved; }
    }
}

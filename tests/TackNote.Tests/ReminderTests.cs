using App.Resources;
using Shell;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class ReminderTests
{
    static DateTime? Next(string? repeat, DateTime? localAt)
    {
        // Note stores UTC, so local times are converted on the way in and out and the expectations
        // read as local times.
        var note = new Note { ReminderRepeat = repeat, ReminderAt = localAt?.ToUniversalTime() };
        return ReminderNotifier.GetNextReminderTime(note)?.ToLocalTime();
    }

    static DateTime Upcoming(DayOfWeek day)
    {
        // The search starts from tomorrow at 9:00, so the day found is always in the future.
        var d = DateTime.Today.AddDays(1).AddHours(9);
        while (d.DayOfWeek != day) d = d.AddDays(1);
        return d;
    }

    // The repeat keys are the ones the bell menu stores (NoteCard.Actions).
    [Fact]
    public void RepeatingReminder_MovesToItsFirstTimeAfterNow()
    {
        var now = DateTime.Now;
        var pastDaily = now.AddDays(-3).AddHours(1);
        // Reminder moves forward in whole days to its first time after now: three days ago plus
        // one hour becomes one hour from now.
        Assert.Equal(pastDaily.AddDays(3), Next(StringTable.CachedString240(), pastDaily));

        var soon = now.AddHours(2);
        // A reminder that is still ahead also moves one period on: two hours from now becomes the
        // same time a week later.
        Assert.Equal(soon.AddDays(7), Next(StringTable.WeeklyKey(), soon));

        int year = now.Year + 1;
        // From 31 January the monthly step lands on the last day of February, which is 28 or 29
        // depending on the year.
        Assert.Equal(new DateTime(year, 2, DateTime.DaysInMonth(year, 2), 9, 0, 0),
            Next(StringTable.MonthlyKey(), new DateTime(year, 1, 31, 9, 0, 0, DateTimeKind.Local)));

        var friday = Upcoming(DayOfWeek.Friday);
        // From a Friday or from a Saturday, the weekday step lands on Monday, skipping the
        // weekend.
        Assert.Equal(friday.AddDays(3), Next(StringTable.WeekdaysKey(), friday));
        Assert.Equal(friday.AddDays(3), Next(StringTable.WeekdaysKey(), friday.AddDays(1)));

        var pastShort = now.AddMinutes(-5);
        // Five minutes ago becomes one minute from now.
        Assert.Equal(pastShort.AddMinutes(6), Next(StringTable.LJ(), pastShort));
    }

    [Fact]
    public void OneOffOrUnsetReminder_HasNoNextTime()
    {
        Assert.Null(ReminderNotifier.GetNextReminderTime(new Note { ReminderAt = DateTime.UtcNow.AddHours(-1) }));
        // A repeat key that is not recognized gives no next time.
        Assert.Null(Next("hourly", DateTime.Now.AddHours(-1)));
        Assert.Null(Next(StringTable.CachedString240(), null));
    }

    [Fact]
    public void Snooze_HourAndQuarterFromNow_DailyAndWeeklyKeepTheFiredTimeOfDay()
    {
        var fired = new DateTime(2025, 3, 3, 9, 0, 0);   // a Monday
        var now = new DateTime(2025, 3, 5, 10, 0, 0);

        Assert.Equal(now.AddHours(1), ReminderNotifier.ComputeSnoozeTime(StringTable.Lf(), fired, now));
        // This snooze keeps the fired time of day. On Wednesday at 10:00 it gives Thursday at
        // 9:00; five minutes after firing it gives the next day at 9:00.
        Assert.Equal(new DateTime(2025, 3, 6, 9, 0, 0), ReminderNotifier.ComputeSnoozeTime(StringTable.LG(), fired, now));
        Assert.Equal(new DateTime(2025, 3, 4, 9, 0, 0), ReminderNotifier.ComputeSnoozeTime(StringTable.LG(), fired, fired.AddMinutes(5)));
        // Fired on Monday at 9:00 and snoozed on Wednesday, it lands on the next Monday at 9:00.
        Assert.Equal(new DateTime(2025, 3, 10, 9, 0, 0), ReminderNotifier.ComputeSnoozeTime(StringTable.Lg(), fired, now));
        // A null or unknown choice falls back to fifteen minutes from now.
        Assert.Equal(now.AddMinutes(15), ReminderNotifier.ComputeSnoozeTime(null, fired, now));
        Assert.Equal(now.AddMinutes(15), ReminderNotifier.ComputeSnoozeTime("soon", fired, now));
    }
}

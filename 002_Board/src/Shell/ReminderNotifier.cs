/*
 * Shows desktop notifications for notes whose reminder time has passed, and turns the user's
 * response into changes on the NoteManager. A dispatcher timer polls every 15 seconds, and each
 * due note is shown and then marked as fired. Each notification's XML carries the note id and an
 * action, which HandleActivation parses to snooze, clear or open the note. Notification callbacks
 * marshal their work back onto the DispatcherQueue, which keeps _live and the manager on that
 * thread. GetNextReminderTime and ComputeSnoozeTime are pure time calculations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Resources;
using Board;
using Microsoft.UI.Dispatching;
using Microsoft.Win32;
using TackNote;
using TackNote.Desktop;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace Shell;

internal sealed class ReminderNotifier : IDisposable
{
   /// <summary>
   /// Writes two values under a subkey of the current user's registry hive, one pointing at a file
   /// beside the executable, and reports success. A failure is logged, and the resulting false
   /// keeps Show from running.
   /// </summary>
   static bool Register()
   {
      try
      {
         using var key = Registry.CurrentUser.CreateSubKey(StringTable.kq());
         key.SetValue(StringTable.kR(), StringTable.CachedString356());
         key.SetValue(StringTable.kr(), Path.Combine(AppContext.BaseDirectory, StringTable.kS()));
         return true;
      }
      catch (Exception e) { Logger.WriteLine(StringTable.ks() + e.Message + StringTable.CachedString124()); return false; }
   }
   readonly NoteManager _manager;
   readonly DispatcherQueue _queue;
   readonly DispatcherQueueTimer _timer;
   /// <summary>
   /// Shown notifications not yet activated or dismissed; only touched from the dispatcher thread.
   /// </summary>
   readonly List<ToastNotification> _live = [];
   // when registration failed, no notification is shown.
   bool _registered;

   public ReminderNotifier(NoteManager manager, DispatcherQueue queue)
   {
      _manager = manager;
      _queue = queue;
      _registered = Register();
      _timer = queue.CreateTimer();
      _timer.Interval = TimeSpan.FromSeconds(15);
      _timer.Tick += (_, _) => CheckDue();
      _timer.Start();
      // Runs once immediately, so reminders that are already overdue appear at startup without
      // waiting 15 seconds.
      CheckDue();
   }

   void CheckDue()
   {
      var now = DateTime.UtcNow;
      // Notes whose repeat value equals StringTable.CachedString324() are excluded once
      // ReminderFired is set; other notes qualify whenever ReminderAt is at or before now.
      var due = _manager.Notes
         .Where(n => n.ReminderAt is { } at && at <= now && (n.ReminderRepeat != StringTable.CachedString324() || !n.ReminderFired))
         .ToList();
      foreach (var note in due)
      {
         Show(note);
         _manager.MarkReminderFired(note);
      }
   }

   void Show(Note note)
   {
      if (!_registered) return;
      try
      {
         var id = note.Id.ToString();
         // Private notes show localized placeholder text instead of their own title and body.
         var title = note.IsPrivate ? Loc.Localize(StringTable.kT()) : note.DisplayTitle;
         var body = note.IsPrivate ? Loc.Localize(StringTable.CachedString313()) : Truncate(note.Text, 180);
         // A body identical to the title is replaced, and the body element is emitted only when
         // the body is non-empty.
         if (body == title) body = StringTable.CachedString117();

         // Text fields pass through EscapeXml, while the id is inserted as is; a Guid string holds
         // only hex digits and dashes.
         var xml = string.Concat(new[]
         {
            StringTable.kt(), id, StringTable.kU(), EscapeXml(title), StringTable.ku(),
            body.Length > 0 ? StringTable.kV() + EscapeXml(body) + StringTable.ku() : StringTable.CachedString117(),
            StringTable.kv(),
            StringTable.kW() + EscapeXml(Loc.Localize(StringTable.kw())) + StringTable.kX() + EscapeXml(Loc.Localize(StringTable.kx())) + StringTable.kY(),
            StringTable.ky() + EscapeXml(Loc.Localize(StringTable.kZ())) + StringTable.kz() + EscapeXml(Loc.Localize(StringTable.LA())) + StringTable.kY(),
            StringTable.La(),
            StringTable.LB() + EscapeXml(Loc.Localize(StringTable.Lb())) + StringTable.LC() + id + StringTable.Lc(),
            StringTable.LB() + EscapeXml(Loc.Localize(StringTable.EA())) + StringTable.LD() + id + StringTable.kY(),
            StringTable.LB() + EscapeXml(Loc.Localize(StringTable.FZ())) + StringTable.Ld() + id + StringTable.kY(),
            StringTable.LE(),
         });

         var doc = new XmlDocument();
         doc.LoadXml(xml);
         var toast = new ToastNotification(doc);
         // Captured in local time as the base for daily and weekly snooze choices.
         var firedAt = DateTime.Now;
         toast.Activated += (_, e) =>
         {
            if (e is ToastActivatedEventArgs args)
            {
               object? choice = null;
               // The choice is passed on only when the user-input key StringTable.sH() is present;
               // otherwise snooze is null.
               HandleActivation(args.Arguments, args.UserInput?.TryGetValue(StringTable.sH(), out choice) == true ? choice as string : null, firedAt);
            }
            // An activated notification is gone, as a dismissed one is.
            _queue.TryEnqueue(() => _live.Remove(toast));
         };
         toast.Dismissed += OnDismissed;
         // Keeping a reference keeps the notification and its Activated handler alive until it is
         // activated or OnDismissed removes it.
         _live.Add(toast);
         ToastNotificationManager.CreateToastNotifier(StringTable.Le()).Show(toast);
      }
      catch (Exception e) { Logger.WriteLine(StringTable.LF() + e.Message + StringTable.CachedString124()); }
   }

   // snooze buttons, click through or dismissal without a snooze choice. runs on the notification delivery thread.
   void HandleActivation(string arguments, string? snooze, DateTime firedAt)
   {
      // Parses "key=value&key=value"; splitting at the first '=' keeps any later '=' in the value,
      // pieces without '=' are dropped, and a repeated key makes ToDictionary throw.
      var args = arguments.Split('&').Select(x => x.Split('=', 2)).Where(x => x.Length == 2)
         .ToDictionary(x => x[0], x => x[1]);

      _queue.TryEnqueue(() =>
      {
         // Does nothing unless the id argument parses as a Guid and names a note that still
         // exists.
         if (!args.TryGetValue(StringTable.CachedString131(), out var id) || !Guid.TryParse(id, out var noteId)) return;

         var note = _manager.FindNoteById(noteId);
         if (note is null) return;

         args.TryGetValue(StringTable.sh(), out var action);
         Logger.WriteLine(StringTable.sI() + (action ?? StringTable.CachedString130()) + StringTable.Fs() + snooze);
         // The action is compared with the same key used for the snooze input. Any other action,
         // or none at all, opens the note.
         if (action == StringTable.sH()) _manager.SetReminderAt(note, ComputeSnoozeTime(snooze, firedAt, DateTime.Now).ToUniversalTime());
         else if (action == StringTable.si()) _manager.ClearReminder(note);
         else _manager.Open(note);
      });
   }

   internal static DateTime ComputeSnoozeTime(string? choice, DateTime firedAt, DateTime now)
   {
      if (choice == StringTable.Lf()) return now.AddHours(1);
      // Any choice other than the three recognized ones, including null, falls back to 15 minutes.
      if (choice != StringTable.LG() && choice != StringTable.Lg()) return now.AddMinutes(15);

      // strictly after now, at most 520 cycles ahead.
      var days = choice == StringTable.LG() ? 1 : 7;
      // With a daily choice, firedAt Monday 09:00 and now Wednesday 10:00, the steps are Tuesday
      // 09:00 and then Wednesday 09:00, both not after now, so the result is Thursday 09:00.
      var next = firedAt.AddDays(days);
      // The loop stops after 520 extra steps, so a very old firedAt can still return a time at or
      // before now.
      for (var n = 0; next <= now && n < 520; n++) next = next.AddDays(days);
      return next;
   }

   static string Truncate(string text, int max)
   {
      text = text.Replace('\n', ' ').Trim();
      // A 200-character text becomes its first 180 characters, with trailing spaces trimmed,
      // followed by StringTable.LH().
      return text.Length > max ? text[..max].TrimEnd() + StringTable.LH() : text;
   }

   // earliest firing strictly after now. null when the reminder does not repeat.
   public static DateTime? GetNextReminderTime(Note note)
   {
      if (note.ReminderAt is not { } at) return null;
      var repeat = note.ReminderRepeat;
      Func<DateTime, DateTime>? step = null;
      if (repeat == StringTable.CachedString240()) step = d => d.AddDays(1);
      else if (repeat == StringTable.Lh()) step = d => d.AddDays(7);
      else if (repeat == StringTable.LI()) step = d => d.AddMonths(1);
      else if (repeat == StringTable.Li()) step = NextWeekday;
      else if (repeat == StringTable.LJ()) step = d => d.AddMinutes(2);
      if (step is null) return null;
      // Steps run in local time so day and month steps follow the local calendar, and the result
      // is converted back to UTC.
      var next = at.ToLocalTime();
      var now = DateTime.Now;
      // The do-while always advances at least once: a daily reminder set for tomorrow 08:00
      // returns the day after at 08:00. Monthly steps from Jan 31 land on Feb 28 or 29 and stay on
      // that day afterwards.
      do next = step(next); while (next <= now);
      return next.ToUniversalTime();
   }

   static DateTime NextWeekday(DateTime day)
   {
      // Friday and Saturday both advance to Monday.
      do day = day.AddDays(1); while (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday);
      return day;
   }

   /// <summary>
   /// Replaces &lt;, &gt;, &amp;, " and ' with entities; a null result falls back to
   /// StringTable.CachedString117().
   /// </summary>
   internal static string EscapeXml(string text) => System.Security.SecurityElement.Escape(text) ?? StringTable.CachedString117();

   void OnDismissed(ToastNotification toast, ToastDismissedEventArgs _) => _queue.TryEnqueue(() => _live.Remove(toast));

   /// <summary>
   /// Only stops polling; notifications already shown remain.
   /// </summary>
   public void Dispose() => _timer.Stop();
}

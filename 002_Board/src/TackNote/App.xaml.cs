/*
 * Runs the app's whole lifetime from one UI thread. OnLaunched loads the note store and links the
 * tray, mouse hook, foreground tracker and note manager. It ties licensing checks to network
 * changes and two dispatcher timers, restores windows, and then starts reminders and sync. Tray
 * commands, hotkeys, the mouse hook and deep links all lead into ExecuteAction or HandleLink,
 * which open notes, the board, settings, the walkthrough or the license window. Nudges and the
 * store-rating prompt read and write Prefs.Current and save after each change. ExitApplication
 * saves notes and disposes services before calling Exit, which the explicit shutdown mode needs to
 * end the process.
 */
using System.Diagnostics;
using System.Net.NetworkInformation;
using App.Resources;
using Board;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.XamlTypeInfo;
using Shell;
using TackNote.Desktop;

namespace TackNote;

/// <summary>
/// Owns the long-lived services for the whole process and forwards XAML metadata lookups to the
/// WinUI controls provider.
/// </summary>
public sealed class App : Application, IXamlMetadataProvider
{
    private readonly XamlControlsXamlMetaDataProvider _metadata = new();
    /// <summary>
    /// Set when the App instance is built, and passed to ReviewPrompt.PromptState as this session's
    /// start time.
    /// </summary>
    private readonly DateTime _launchedAt = DateTime.UtcNow;

    // All created in OnLaunched, which always runs before any of this is read.
    private NoteStore _store = null!;
    private TrayWindow _tray = null!;
    private MouseHook _mouse = null!;
    private ForegroundTracker _tracker = null!;
    private NoteManager _manager = null!;
    private ReminderNotifier _reminders = null!;
    private NoteSyncService _sync = null!;
    /// <summary>
    /// These stay null until first asked for. The Show methods reuse a window while IsOpen is true
    /// and build a new one once it has closed.
    /// </summary>
    private BoardCanvas? _board;
    private SettingsWindow? _settings;
    private WalkthroughController? _walkthrough;
    private ActivationWindow? _license;

    /// <summary>
    /// Read only in OnLaunched. When true, a start that is not the first one does not open the
    /// board.
    /// </summary>
    internal static bool StartedInBackground { get; set; }

    /// <summary>tacknote:// link the app was started with, handled once the UI exists.</summary>
    internal static string? PendingLink { get; set; }

    /// <summary>Whether the key check cleared the review link to be offered.</summary>
    private static bool _canWriteReview;

    /// <summary>
    /// The order matters here. The store loads before the manager is built, the manager exists
    /// before the tray lambdas can fire and before windows are restored, and reminders and sync
    /// start only after RestoreWindows.
    /// </summary>
    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        // This must be merged before the next line, which looks up a system brush key that comes
        // from these resources.
        Resources.MergedDictionaries.Add(new XamlControlsResources());
        // The board's floating selection bar: a solid chrome brush of the current theme.
        Resources["OrbBack"] = Resources["SystemControlBackgroundChromeMediumLowBrush"];
        // With explicit shutdown, closing the last window leaves the process running in the tray.
        // Only the Exit call in ExitApplication ends it.
        DispatcherShutdownMode = DispatcherShutdownMode.OnExplicitShutdown;
        // Every unhandled UI exception is logged and marked handled, so the process keeps running
        // instead of terminating.
        UnhandledException += (_, e) =>
        {
            Logger.WriteLine($"{StringTable.UnhandledExceptionPrefix()}{e.Exception}");
            e.Handled = true;
        };
        StartupTracer.WriteStartupMark();
        // This is the UI thread's queue. Every background continuation below comes back through
        // TryEnqueue, so the manager and window calls run on this thread.
        var queue = DispatcherQueue.GetForCurrentThread();
        // Exposes RestartApplication through a static property so other code can restart the app
        // without holding the App instance.
        Restart = RestartApplication;
        BackupManager.RunStartupBackup();
        _store = new NoteStore(queue);
        // Checked before Load runs, so firstRun reflects whether notes.json existed on disk at
        // startup.
        bool firstRun = !File.Exists(Path.Combine(NoteStore.Dir, "notes.json"));
        _store.Load();

        _tray = new TrayWindow();
        _tray.Invoked += ExecuteAction;
        // These lambdas capture the _manager field, which is assigned a few lines below. They read
        // it only when invoked, not while being subscribed.
        _tray.JumpRequested += note => _manager.Open(note);
        _tray.RecentNotes = () => _manager.GetRecentNotes(8).ToList();
        _tray.SessionLocked += () => _manager?.LockPrivate();
        _mouse = new MouseHook(queue, ExecuteAction);
        _tracker = new ForegroundTracker();
        _manager = new NoteManager(_store, _tracker);
        _manager.OpenSettingsRequested += ShowSettings;
        _manager.LicenseNeeded += ShowLicense;
        Licensing.Refresh();
        // The Changed handler only queues the refresh, so RefreshAllViews runs on the UI thread
        // whatever thread raises the event.
        Licensing.Changed += () => queue.TryEnqueue(_manager.RefreshAllViews);
        // ContinueWith without options runs whether renewal succeeds or fails, so the check-in
        // nudge is evaluated either way.
        Licensing.RenewEntitlementAsync()
                 .ContinueWith(_ => queue.TryEnqueue(MaybeNudgeAboutCheckIn));
        // When the network comes back, a due check-in is attempted, followed by the same nudge
        // check.
        NetworkChange.NetworkAvailabilityChanged += (_, e) =>
        {
            if (e.IsAvailable)
                queue.TryEnqueue(() => Licensing.CheckInIfDueAsync()
                                                .ContinueWith(_ => queue.TryEnqueue(MaybeNudgeAboutCheckIn)));
        };
        // This is a repeating dispatcher timer. Every hour it attempts a due check-in, then runs
        // the nudge check.
        var onlineCheck = queue.CreateTimer();
        onlineCheck.Interval = TimeSpan.FromHours(1);
        onlineCheck.Tick += (_, _) =>
            _ = Licensing.CheckInIfDueAsync()
                         .ContinueWith(_ => queue.TryEnqueue(MaybeNudgeAboutCheckIn));
        onlineCheck.Start();
        // Every 24 hours this renews the entitlement and checks for updates. The first update
        // check runs immediately below, and the first renewal has already started above.
        var dailyCheck = queue.CreateTimer();
        dailyCheck.Interval = TimeSpan.FromHours(24);
        dailyCheck.Tick += (_, _) =>
        {
            _ = Licensing.RenewEntitlementAsync();
            _ = CheckForUpdatesAsync();
        };
        _ = CheckForUpdatesAsync();
        dailyCheck.Start();
        _manager.RestoreWindows();
        _reminders = new ReminderNotifier(_manager, queue);
        _sync = new NoteSyncService(_manager, queue);
        // A delegate, so the tray reads the sync state each time it asks rather than once here.
        _tray.SyncOn = () => _sync.Enabled;
        _sync.StartSync();

        if (!AppUpdater.IsInstalled) ShellIntegration.EnsureStartMenuShortcut();
        // Only on first run is the LaunchAtLogin preference copied into the shell setting. Later
        // starts leave the shell setting as the user changed it.
        if (firstRun && Prefs.Current.LaunchAtLogin) ShellIntegration.LaunchAtLogin = true;
        // Runs when another start signals this instance. A pending link takes priority; otherwise
        // the board is shown.
        ShellIntegration.StartShowBoardListener(queue, () =>
        {
            string? link = ProtocolHandler.TakePendingLink();
            if (link is not null) HandleLink(link);
            else ShowBoard();
        });
        ProtocolHandler.RegisterProtocol();
        MsixPackageInstaller.StartBackgroundUpdate();
        MsixPackageInstaller.LogPackageIdentity();
        // Handled here because the manager and tray now exist for HandleLink to use.
        var pending = PendingLink;
        if (pending is not null) HandleLink(pending);

        // The guided tour on a machine that's never run the app before.
        if (firstRun && _store.Notes.Count == 0 && !Prefs.Current.WalkthroughDone)
            ShowWalkthrough(true);

        // On later starts the board comes up, unless a link already opened something.
        if (!firstRun && !StartedInBackground && ProtocolHandler.ParseTarget(PendingLink) is null)
            ShowBoard();

        // The trial nudge runs only at startup, whereas the check-in nudge runs after each
        // licensing continuation.
        MaybeNudgeAboutTrial();
        _ = EnsureReviewAccessAsync();
        TrackUsage();

        // Session end only flushes the store and removes the startup mark. The full
        // ExitApplication teardown does not run here.
        _tray.SessionEnding += () =>
        {
            // Flush during shutdown.
            _store.SaveAll();
            StartupTracer.DeleteMarkFile();
        };
        StartupTracer.SendReportAsync();
        // A single failed hotkey gets the singular message with its name. Two or more are joined
        // into one list for the plural message.
        if (_tray.HotkeyFailures.Count > 0)
        {
            string names = string.Join(Loc.Localize(StringTable.CachedString134()), _tray.HotkeyFailures);
            ToastPopup.Show(_tray.HotkeyFailures.Count == 1
                    ? Loc.Localize("app.hotkey_busy_1", _tray.HotkeyFailures.First())
                    : Loc.Localize("app.hotkey_busy_2_", names),
                Loc.Localize("display.settings_action"), ShowSettings, 12);
        }
        // Logs the note count, followed by either the no-failure text or the joined list of hotkey
        // failures.
        Logger.WriteLine(StringTable.CachedString137() + _store.Notes.Count + StringTable.CachedString138() +
            (_tray.HotkeyFailures.Count == 0
                ? StringTable.CachedString141()
                : StringTable.CachedString139() + string.Join(StringTable.CachedString140(), _tray.HotkeyFailures)));
    }

    /// <summary>
    /// Once a day in the trial's last three days, a nudge toward the license window.
    /// </summary>
    private void MaybeNudgeAboutTrial()
    {
        // Returns unless the trial is active with three or fewer days left. For example, 5 days
        // left returns here, while 3 continues.
        if (Licensing.Status != Licensing.LicenseStatus.Trial || Licensing.TrialDaysLeft > 3)
            return;

        // The stored day is compared as text. A second call that produces the same text returns
        // early, and the new value is saved before the toast appears.
        string today = DateTime.Now.ToString(StringTable.CachedString143());
        if (Prefs.Current.TrialNudgeDay == today) return;
        Prefs.Current.TrialNudgeDay = today;
        Prefs.Current.Save();

        // With 1 or 0 days left the "tomorrow" text is used, and from 2 days up the plural form is
        // used.
        int left = Licensing.TrialDaysLeft;
        ToastPopup.Show(
            left <= 1  ? Loc.Localize("nudge.trial_tomorrow")
                       : Loc.Plural("nudge.trial_days_", left),
            Loc.Localize("nudge.trial_action"), ShowLicense, 20);
    }

    /// <summary>
    /// The same once-a-day nudge as the trial one above, while the license check-in is due soon.
    /// </summary>
    private void MaybeNudgeAboutCheckIn()
    {
        int days;
        // Only a DueSoon standing continues, and it supplies the day count. Every other standing
        // returns without a toast.
        switch (Licensing.CheckInStanding)
        {
            case { Kind: Licensing.StandingKind.DueSoon } standing:
                days = standing.DaysLeft; break;
            default:
                return;
        }

        string today = DateTime.Now.ToString(StringTable.CachedString143());
        if (Prefs.Current.CheckInNudgeDay == today) return;
        Prefs.Current.CheckInNudgeDay = today;
        Prefs.Current.Save();

        // Uses the same day-count split as the trial nudge. The action button starts
        // CheckClockAsync and discards the returned task.
        ToastPopup.Show(
            days <= 1  ? Loc.Localize("nudge.checkin_tomorrow")
                       : Loc.Plural("nudge.checkin_days_", days),
            Loc.Localize(StringTable.CachedString149()), () => Licensing.CheckClockAsync(), 20);
    }

    /// <summary>
    /// Asks the license service once whether a review may be written with this key.
    /// </summary>
    private static async Task EnsureReviewAccessAsync()
    {
        // Runs the key check only for a licensed key that has not had the review link yet.
        if (Licensing.Status != Licensing.LicenseStatus.Licensed || Prefs.Current.ReviewAsked)
            return;

        bool? result = await Licensing.VerifyKeyAsync();
        _canWriteReview = result == false;
    }

    /// <summary>
    /// Records the days the notes get used, and looks for a rating moment when editing ends.
    /// </summary>
    private void TrackUsage()
    {
        // FirstSeen is written once, on the first start that finds it empty, and never changes
        // afterward.
        if (!Prefs.Current.FirstSeen.HasValue)
        {
            Prefs.Current.FirstSeen = DateTime.UtcNow;
            Prefs.Current.Save();
        }
        // Only changes that carry a non-null source count toward used days. Prefs are saved only
        // when RecordDay reports true.
        _manager.NoteChanged += (note, source) =>
        {
            if (source is not null && ReviewPrompt.RecordDay(Prefs.Current.UsedDays, DateTime.Now))
                Prefs.Current.Save();
        };
        // Both closing an edited note and finishing a checklist lead to the same rating check.
        _manager.EditedNoteClosed += MaybeOfferStoreRating;
        ChecklistView.ListFinished += MaybeOfferStoreRating;
    }

    private void MaybeOfferStoreRating()
    {
        Prefs prefs = Prefs.Current;
        string version = typeof(App).Assembly.GetName().Version?.ToString(3) ?? StringTable.CachedString117();
        // Counts as busy while any dialog, the walkthrough or the license window is open, so the
        // prompt is not stacked on top of them.
        bool busy = DialogPrompts.OpenCount > 0
            || _walkthrough is { IsOpen: true }
            || _license is { IsOpen: true };
        var state = new ReviewPrompt.PromptState(DateTime.UtcNow, prefs.FirstSeen, prefs.UsedDays.Count,
            _store.Notes.Count, Licensing.Status == Licensing.LicenseStatus.Expired, _launchedAt, busy,
            VoiceRecorder.IsRecording, prefs.StoreRatingAnswer, prefs.StoreRatingAskedAt,
            prefs.StoreRatingAskedVersion, version, prefs.ReviewAskedAt);
        // Any non-null reason is logged and stops the prompt. All of the decision logic lives in
        // ReviewPrompt.
        string? reason = ReviewPrompt.BlockingReason(in state);
        if (reason is not null)
        {
            Logger.WriteLine(StringTable.CachedString150() + reason + StringTable.CachedString124());
            return;
        }

        // The answer, time and version are saved before the toast shows. The next PromptState
        // therefore carries them even if the toast is ignored.
        prefs.StoreRatingAnswer = StringTable.CachedString151();
        prefs.StoreRatingAskedAt = DateTime.UtcNow;
        prefs.StoreRatingAskedVersion = version;
        prefs.Save();
        Logger.WriteLine(StringTable.CachedString152());
        // The key is passed only when the key check allowed a review and the review link has not
        // been used. Otherwise the extra action is left out.
        ShowStoreRatingToast(_canWriteReview && !prefs.ReviewAsked ? Licensing.LicenseKey : null);
    }

    /// <summary>
    /// Builds the actions in this order: rate, the optional review link, feedback, decline, then
    /// already done. Only rate and done record an answer.
    /// </summary>
    private static void ShowStoreRatingToast(string? reviewKey)
    {
        string message = Loc.Localize(StringTable.CachedString153());
        (string, Action) rate = (Loc.Localize(StringTable.CachedString154()), () =>
        {
            RecordStoreRating(StringTable.StoreRatingRatedAnswer());
            OpenStoreReview();
        });
        (string, Action)[] actions =
        [
            rate,
            .. ReviewLinkActions(reviewKey),
            (Loc.Localize(StringTable.CachedString155()), () =>
            {
                Logger.WriteLine(StringTable.StoreRatingFeedbackLog());
                FeedbackSender.SendFeedback(StringTable.CachedString117(), 1);
            }),
            (Loc.Localize(StringTable.CachedString156()), () => Logger.WriteLine(StringTable.StoreRatingDeclinedLog())),
            (Loc.Localize(StringTable.CachedString157()), () => RecordStoreRating(StringTable.StoreRatingDoneAnswer())),
        ];
        ToastPopup.ShowWithActions(message, actions, 45);
    }

    /// <summary>
    /// Returns an empty array when there is no key, so the spread in the caller adds nothing.
    /// </summary>
    private static (string, Action)[] ReviewLinkActions(string? key)
    {
        if (key is null) return [];
        return
        [
            (Loc.Localize(StringTable.CachedString158()), () =>
            {
                // Clicking clears the flag and records the request, so later rating toasts no
                // longer offer the link.
                _canWriteReview = false;
                Prefs.Current.ReviewAsked = true;
                Prefs.Current.ReviewAskedAt = DateTime.UtcNow;
                Prefs.Current.Save();
                Logger.WriteLine(StringTable.ReviewOpenedLog());
                // The key is escaped with EscapeDataString, so any reserved characters in it stay
                // within a single URL component.
                OpenIn(StringTable.ReviewUrlPrefix() + Uri.EscapeDataString(key));
            }),
        ];
    }

    private static void OpenStoreReview()
    {
        // Tries the primary target first and falls back to a second one. A failure of the fallback
        // is only logged.
        try
        {
            OpenIn(StringTable.CachedString159());
        }
        catch (Exception ex)
        {
            Logger.WriteLine(StringTable.CachedString160() + ex.GetType().Name + StringTable.CachedString161());
            try
            {
                OpenIn(StringTable.CachedString162());
            }
            catch (Exception fallbackEx)
            {
                Logger.WriteLine(StringTable.CachedString163() + fallbackEx.GetType().Name + StringTable.CachedString124());
            }
        }
    }

    /// <summary>
    /// Selected in the tray and from the context menu - the same actions the hotkeys use.
    /// </summary>
    private void ExecuteAction(TrayWindow.TrayCommand action)
    {
        // Commands not listed here fall through and do nothing.
        switch (action)
        {
            case TrayWindow.TrayCommand.TackToWindow: _manager.CreateNoteAtTarget(); break;
            case TrayWindow.TrayCommand.NewDesktopNote: _manager.CreateDefaultNote(); break;
            case TrayWindow.TrayCommand.CaptureText: _manager.CreateNoteFromScreenTextAsync(); break;
            case TrayWindow.TrayCommand.StackOnto: _manager.AddCardOrCreateNote(); break;
            case TrayWindow.TrayCommand.ShowBoard: ShowBoard(); break;
            case TrayWindow.TrayCommand.BringDesktopFront: _manager.BringFloatingWindowsToFront(); break;
            case TrayWindow.TrayCommand.SendDesktopBack: _manager.SendFloatingWindowsToBack(); break;
            case TrayWindow.TrayCommand.TidyDesktop: _manager.ArrangeWindowsGrid(); break;
            case TrayWindow.TrayCommand.LockPrivate: _manager.LockPrivate(); break;
            case TrayWindow.TrayCommand.Settings: ShowSettings(); break;
            case TrayWindow.TrayCommand.Walkthrough: ShowWalkthrough(); break;
            case TrayWindow.TrayCommand.License: ShowLicense(); break;
            case TrayWindow.TrayCommand.Guide: OpenIn(Loc.SiteUrl("guide/")); break;
            case TrayWindow.TrayCommand.Feedback: FeedbackSender.SendFeedback(StringTable.CachedString117(), 0); break;
            // Status is read right after ForceRefresh is called, and shown briefly.
            case TrayWindow.TrayCommand.SyncNow:
                _sync.ForceRefresh();
                ToastPopup.Show(_sync.Status, null, null, 4);
                break;
            case TrayWindow.TrayCommand.CheckUpdates: _ = RespondToUpdateCheckAsync(); break;
            case TrayWindow.TrayCommand.OpenDataFolder: OpenIn(NoteStore.Dir); break;
            case TrayWindow.TrayCommand.Quit: ExitApplication(); break;
        }
    }

    /// <summary>
    /// Checks on demand and always says something back, with a restart offer when an
    /// update is ready.
    /// </summary>
    private static async Task RespondToUpdateCheckAsync()
    {
        // Shows a toast immediately so the user sees a response before the check, which may take a
        // while, finishes.
        ToastPopup.Show(Loc.Localize(StringTable.CheckingForUpdatesMessage()), null, null, 3);
        string message = await AppUpdater.RunUpdateCheck();

        if (AppUpdater.UpdateReady)
            ToastPopup.Show(message, Loc.Localize("display.restart_update"), AppUpdater.ApplyPendingUpdate, 15);
        else
            ToastPopup.Show(message, null, null, 6);
    }

    /// <summary>
    /// The background check: logs the result, and offers a restart when an update is ready.
    /// </summary>
    private async Task CheckForUpdatesAsync()
    {
        string message = await AppUpdater.RunUpdateCheck();
        Logger.WriteLine(StringTable.UpdateCheckLogPrefix() + message);
        // When the environment variable matches, a ready update is applied at once and no toast is
        // shown.
        if (AppUpdater.UpdateReady &&
            Environment.GetEnvironmentVariable(StringTable.AutoApplyUpdateVariable()) == StringTable.AutoApplyUpdateValue())
        {
            AppUpdater.ApplyPendingUpdate();
            return;
        }
        if (AppUpdater.UpdateReady)
            ToastPopup.Show(message, Loc.Localize("display.restart_update"), AppUpdater.ApplyPendingUpdate, 12);
    }

    private static void OpenIn(string target)
    {
        // UseShellExecute lets a URL or a folder path open in its default handler instead of being
        // started as an executable.
        Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
    }

    private void HandleLink(string link)
    {
        // Links that ParseTarget cannot turn into a target go to HandleLinkAsync, which receives
        // ShowLicense as its callback.
        var target = ProtocolHandler.ParseTarget(link);
        if (target is not { } parsed)
        {
            ProtocolHandler.HandleLinkAsync(link, ShowLicense);
            return;
        }

        Logger.WriteLine(StringTable.CachedString164() + parsed.Item1);
        var (kind, noteId) = parsed;
        // A note link whose Guid matches a note opens that note. A note link with no match ends at
        // ShowBoard below, and the other recognised kind creates a desktop note.
        if (kind == StringTable.CachedString130())
        {
            if (noteId is Guid id && _manager.FindNoteById(id) is Note note)
            {
                _manager.Open(note);
                return;
            }
        }
        else if (kind == StringTable.CachedString128())
        {
            ExecuteAction(TrayWindow.TrayCommand.NewDesktopNote);
            return;
        }
        ShowBoard();
    }

    private void ShowBoard()
    {
        // Reuses the board while it is open and builds a fresh one after it has closed.
        if (_board is null || !_board.IsOpen)
        {
            _board = new BoardCanvas(_manager, new MenuCommands(
                ShowSettings, ShowWalkthrough, ExitApplication, ShowLicense));
        }
        _board.ActivateWindow();
    }

    private void ShowLicense()
    {
        // Uses the same reuse-or-recreate rule as the board.
        if (_license is null || !_license.IsOpen) _license = new ActivationWindow();
        _license.BringToFront();
    }

    private void ShowWalkthrough()
    {
        ShowWalkthrough(false);
    }

    private void ShowWalkthrough(bool firstRun)
    {
        // Only one walkthrough runs at a time. A failure in building or starting it is logged
        // rather than thrown.
        if (_walkthrough is { IsOpen: true }) return;
        try
        {
            _walkthrough = new WalkthroughController(_manager, ShowBoard, AvailableBoard, _tray, ShowLicense, firstRun);
            _walkthrough.Start();
        }
        catch (Exception ex)
        {
            Logger.WriteLine($"{StringTable.CachedString165()}{ex}{StringTable.CachedString124()}");
        }
    }

    private void ShowSettings()
    {
        // Settings receives the callbacks it uses to toggle background input, rerun the
        // walkthrough and refresh theme chrome.
        if (_settings is null || !_settings.IsOpen)
        {
            _settings = new SettingsWindow(_manager, _sync, AllowBackground, StopBackgroundWork,
                ShowWalkthrough, RefreshChrome);
        }
        _settings.Activate();
    }

    public static Action? Restart { get; private set; }

    /// <summary>
    /// Starts a new process of the same executable with an argument carrying the current process
    /// id, then runs the normal exit path.
    /// </summary>
    private void RestartApplication()
    {
        string executable = Environment.ProcessPath
            ?? Path.Combine(AppContext.BaseDirectory, StringTable.CachedString166());
        Process.Start(new ProcessStartInfo(executable, $"{StringTable.CachedString167()}{Environment.ProcessId}") { UseShellExecute = false });
        ExitApplication();
    }

    /// <summary>
    /// Notes are saved first, so later disposal steps cannot lose edits. The services are then
    /// disposed, and Exit runs last because of the explicit shutdown mode.
    /// </summary>
    private void ExitApplication()
    {
        _store.SaveAll();
        StartupTracer.DeleteMarkFile();
        AppUpdater.WaitExitThenApply();
        _sync.Dispose();
        _reminders.Dispose();
        _tracker.Dispose();
        _tray.Dispose();
        _mouse.Dispose();
        _manager.DisposeWindows();
        VoiceRecorder.StopPlayback();
        ImageHelper.ClearTempFolder();
        Exit();
    }

    // XAML type lookups go through the WinUI controls' metadata provider.
    public IXamlType GetXamlType(Type type) => _metadata.GetXamlType(type);
    public IXamlType GetXamlType(string fullName) => _metadata.GetXamlType(fullName);
    public XmlnsDefinition[] GetXmlnsDefinitions() => _metadata.GetXmlnsDefinitions();

    /// <summary>Records the answer given to the store-rating prompt.</summary>
    internal static void RecordStoreRating(string answer)
    {
        Prefs.Current.StoreRatingAnswer = answer;
        Prefs.Current.Save();
        Logger.WriteLine(StringTable.CachedString168() + answer);
    }

    /// <summary>
    /// Lets the walkthrough read the current board lazily, which may be null or a replaced
    /// instance.
    /// </summary>
    private BoardCanvas? AvailableBoard() => _board;

    /// <summary>
    /// Re-registers the hotkeys and the mouse hook. This is paired with StopBackgroundWork, and
    /// both are handed to Settings.
    /// </summary>
    private void AllowBackground()
    {
        _tray.RegisterHotkeys();
        _mouse.Enable();
    }

    private void StopBackgroundWork()
    {
        _tray.UnregisterAllHotkeys();
        _mouse.Disable();
    }

    /// <summary>
    /// Applies a chrome or theme change to every note window and to the board when one exists.
    /// </summary>
    private void RefreshChrome()
    {
        _manager.RefreshWindowChrome();
        _board?.ApplyTheme();
    }
}

/*
 * Checks a Velopack feed for a newer release, downloads it, and holds it as pending until it is
 * applied. The apply can happen at once with a restart, or after this process exits. One
 * UpdateManager is built lazily on first access and shared by every member. RunUpdateCheck must
 * finish a download first, since both apply methods act only on the update it stored.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Board;
using Velopack;
using Velopack.Sources;

namespace Shell;

/// App updates via Velopack.
static class AppUpdater
{
    public const string FeedUrl = "https://updates.example/windows/releases";

    private static UpdateManager? _manager;
    private static UpdateInfo? _pending;

    public static bool IsInstalled => Manager?.IsInstalled == true;
    public static string? CurrentVersion => Manager?.CurrentVersion?.ToString();
    public static bool UpdateReady => _pending != null;

    private static UpdateManager? Manager
    {
        get
        {
            try
            {
                // A non-empty environment value overrides the built-in feed; an empty or missing
                // one falls back to it, and a path to an existing folder is read as a local
                // release source.
                string feed = Environment.GetEnvironmentVariable("TACK_UPDATE_FEED") is { Length: > 0 } p ? p : FeedUrl;
                IUpdateSource source = Directory.Exists(feed)
                    ? new SimpleFileSource(new DirectoryInfo(feed))
                    : new SimpleWebSource(feed);
                // The first manager built is kept, so the feed choice only matters on that first
                // access; any exception while building is logged and gives null.
                return _manager ?? (_manager = new UpdateManager(source));
            }
            catch (Exception ex) { Logger.WriteLine("Updater: " + ex.Message); return null; }
        }
    }

    /// Checks + downloads. Returns a user-facing status line.
    public static async Task<string> RunUpdateCheck()
    {
        var mgr = Manager;
        // Without a manager, or when not running as an installed copy, a status is returned
        // without contacting the feed.
        if (mgr is not { IsInstalled: true }) return TackNote.Loc.Localize("loc_2303fa4b_dffb_bf47fc63");
        try
        {
            var info = await mgr.CheckForUpdatesAsync();
            // Null means no newer release; the status includes the current version.
            if (info == null) return TackNote.Loc.Localize("loc_2dd5cdcc_9dcb_ea858ce2", mgr.CurrentVersion);
            await mgr.DownloadUpdatesAsync(info);
            // Set only after the download completes, so UpdateReady turns true just for fully
            // downloaded updates.
            _pending = info;
            Logger.WriteLine("Updater: downloaded " + info.TargetFullRelease.Version);
            return TackNote.Loc.Localize("loc_7d50d358_8bda_a671b812", info.TargetFullRelease.Version);
        }
        catch (Exception ex)
        {
            Logger.WriteLine("Updater: check failed: " + ex.Message);
            // A failed check or download leaves any earlier pending update untouched.
            return TackNote.Loc.Localize("loc_ebcfa0f1_62b3_cddfd2b9");
        }
    }

    /// Applies and relaunches now.
    public static void ApplyPendingUpdate()
    {
        if (_pending is { } info) Manager?.ApplyUpdatesAndRestart(info);
    }

    public static void WaitExitThenApply()
    {
        // Unlike ApplyPendingUpdate, this does not restart now; the update is applied once this
        // process exits.
        if (_pending is { } info) Manager?.WaitExitThenApplyUpdates(info);
    }
}

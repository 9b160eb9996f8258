using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using App.Resources;
using Board;

using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace Shell;

/// <summary>
/// TackNote Widgets sparse-MSIX lifecycle — install/update/repair at launch,
/// uninstall at the top of the uninstaller.
/// </summary>
/// <remarks>
///   The helper asserts on launch that the package matches the loose exe:
///   missing or older version, or a different external location, leads to a
///   registration refresh (AddPackageByUriAsync with ExternalLocation +
///   ForceUpdateFromAnyVersion). Every exception is suppressed and logged — a
///   failure must never block TackNote startup.
/// </remarks>
internal static class MsixPackageInstaller
{
    /// <summary>How long the launch hook waits for package assertion.</summary>
    private static readonly TimeSpan HookBudget = TimeSpan.FromSeconds(12);

    /// <summary>Must match the sparse manifest's Identity Name attribute.</summary>
    public const string Name = "SolviVo.TackNoteWidgets";

    /// <summary>
    /// Must match the sparse manifest's Publisher attribute EXACTLY. A
    /// mismatch is the most common sparse-package registration failure.
    /// </summary>
    public const string Publisher = "CN=\"SolviVo, LLC\", O=\"SolviVo, LLC\", L=Anytown, S=Example, C=US";

    private const string FileName = "TackNoteWidgets.msix";

    /// <summary>
    /// ERROR_INSUFFICIENT_BUFFER, the Win32 code for a buffer too small for the result.
    /// </summary>
    private const int ErrorInsufficientBuffer = 122;

    /// <summary>Package ships only on Win11+ generations with the widgets surface.</summary>
    public static bool Supported => OperatingSystem.IsWindowsVersionAtLeast(10, 0, 22000);

    /// <summary>
    /// The trailing backslash is trimmed so the comparison with EffectiveExternalLocation matches
    /// whether or not either side ends with one; the options below add it back for the external
    /// location URI.
    /// </summary>
    private static string AppDir => AppContext.BaseDirectory.TrimEnd('\\');

    private static string MsixPath => Path.Combine(AppDir, FileName);

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetCurrentPackageFullName", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int GetCurrentPackageFullName(ref int length, System.Text.StringBuilder? name);

    private static Package? FindPackage(PackageManager pm) =>
        pm.FindPackagesForUser(StringTable.CachedString117(), Name, Publisher).FirstOrDefault();

    private static Version? ReadVersion(PackageManager pm)
    {
        var v = FindPackage(pm)?.Id.Version;
        return v is null ? null : new Version(v.Value.Major, v.Value.Minor, v.Value.Build, v.Value.Revision);
    }

    /// <summary>
    /// Returns the package full name, not a path; RemovePackage passes it straight to
    /// RemovePackageAsync, and null means no package is registered for this user.
    /// </summary>
    private static string? ReadFullName(PackageManager pm) => FindPackage(pm)?.Id.FullName;

    /// <summary>
    /// Launch hook — ensures the installed sparse package matches the running
    /// app. A matching package registered to this install dir is a quick no-op.
    /// </summary>
    /// <param name="reason">Log label.</param>
    /// <param name="budget">
    /// Optional max wait for the registration call; defaults to HookBudget.
    /// </param>
    public static void InstallPackage(string reason, TimeSpan? budget = null)
    {
        var sw = Stopwatch.StartNew();
        try
        {
            if (!Supported)
            {
                // Pre-widgets OS build: nothing to register.
                Logger.WriteLine($"[TackNoteWidgets] {reason}: skipped (build {Environment.OSVersion.Version} predates sparse-package widgets)");
                return;
            }

            // Builds without the msix beside the app never touch PackageManager.
            if (!File.Exists(MsixPath))
            {
                Logger.WriteLine("[TackNoteWidgets] " + reason + ": skipped (TackNoteWidgets.msix not beside the app — not a packaged build)");
                return;
            }

            var pm = new PackageManager();
            var exeVersion = typeof(MsixPackageInstaller).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
            var installedVersion = ReadVersion(pm);
            // Null when the package is absent or has no external location; either way
            // locationMatches is false and a refresh follows.
            var installedLocation = FindPackage(pm)?.EffectiveExternalLocation?.Path;

            var atParity = installedVersion == Normalize(exeVersion);
            var locationMatches = string.Equals(
                installedLocation?.TrimEnd('\\'),
                AppDir,
                StringComparison.OrdinalIgnoreCase);
            if (atParity && locationMatches)
            {
                // Identity asserted AND registered to this install dir.
                if (reason != "install")
                    Logger.WriteLine($"[TackNoteWidgets] {reason}: identity asserted ({installedVersion})");
                return;
            }

            /*
             * Registration refresh. Triggers:
             *   missing package  -> fresh first registration
             *   older version    -> update the registration
             *   different external location -> re-point the package at the
             *     current install dir
             */
            var opts = new AddPackageOptions
            {
                ExternalLocationUri = new Uri(AppDir + @"\"),
                ForceUpdateFromAnyVersion = true,
                ForceAppShutdown = true,
            };

            var task = pm.AddPackageByUriAsync(new Uri(MsixPath), opts).AsTask();
            var limit = budget ?? HookBudget;
            // On timeout the deployment keeps running and its result or exception is never
            // observed; the next launch compares again and retries if needed.
            if (!task.Wait(limit))
            {
                // Registration still running; accept and return without waiting further.
                Logger.WriteLine($"[TackNoteWidgets] {reason}: AddPackageAsync still running ({sw.ElapsedMilliseconds}ms) — accepting; package updates on a future launch that completes inside the budget");
                return;
            }

            // Safe to read without blocking because Wait returned true; a faulted deployment
            // throws here and is logged by the catch below.
            var result = task.Result;

            var outcome = result.IsRegistered
                ? $"asserted v{exeVersion} (was {(installedVersion?.ToString() ?? "absent")})"
                : $"FAILED hr=0x{result.ExtendedErrorCode?.HResult:X8} text='{result.ErrorText}'";
            Logger.WriteLine($"[TackNoteWidgets] {reason}: {outcome} in {sw.ElapsedMilliseconds}ms");
        }
        catch (Exception e)
        {
            // Containment: a failure here must never crash TackNote.
            Logger.WriteLine($"[TackNoteWidgets] {reason}: exception after {sw.ElapsedMilliseconds}ms ({e.GetType().Name}: {e.Message})");
        }
    }

    /// <summary>
    /// Uninstall — removes the sparse package.
    /// </summary>
    public static void RemovePackage(string reason)
    {
        var sw = Stopwatch.StartNew();
        try
        {
            if (!Supported)
                return;

            var pm = new PackageManager();
            var fullName = ReadFullName(pm);
            if (fullName is null)
            {
                Logger.WriteLine("[TackNoteWidgets] " + reason + ": nothing to remove (not installed)");
                return;
            }

            // Removal gets a fixed 8 seconds; if it runs longer the method returns and the removal
            // continues unobserved.
            if (!pm.RemovePackageAsync(fullName).AsTask().Wait(TimeSpan.FromSeconds(8)))
            {
                Logger.WriteLine($"[TackNoteWidgets] {reason}: RemovePackageAsync did not finish within 8s ({sw.ElapsedMilliseconds}ms)");
                return;
            }

            Logger.WriteLine($"[TackNoteWidgets] {reason}: removed '{fullName}' in {sw.ElapsedMilliseconds}ms");
        }
        catch (Exception e)
        {
            Logger.WriteLine($"[TackNoteWidgets] {reason}: exception after {sw.ElapsedMilliseconds}ms ({e.GetType().Name}: {e.Message})");
        }
    }

    /// <summary>
    /// Clamps each component at zero; a null-free Version is required here since the exe version
    /// already fell back to 0.0.0.0.
    /// </summary>
    private static Version Normalize(Version v) =>
        new(Math.Max(v.Major, 0), Math.Max(v.Minor, 0), Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

    /// <summary>
    /// Logs when the current process runs with package identity.
    /// </summary>
    public static void LogPackageIdentity()
    {
        try
        {
            var length = 0;
            // With length 0 and no buffer, the call returns ERROR_INSUFFICIENT_BUFFER only when
            // the process has an identity; without one it returns a different code and nothing is
            // logged.
            if (GetCurrentPackageFullName(ref length, null) == ErrorInsufficientBuffer)
                Logger.WriteLine("[TackNoteWidgets] process has package identity");
        }
        catch
        {
        }
    }

    /// <summary>
    /// After a delay, refreshes the package registration in the background
    /// for installed builds.
    /// </summary>
    public static void StartBackgroundUpdate()
    {
        // Non-installed builds and pre-22000 systems never schedule the refresh.
        if (!AppUpdater.IsInstalled || !Supported)
            return;

        Task.Run(async () =>
        {
            // The 20-second delay and the 2-minute budget keep this refresh off the launch path,
            // unlike the 12-second HookBudget.
            await Task.Delay(TimeSpan.FromSeconds(20));
            InstallPackage("install", TimeSpan.FromMinutes(2));
        });
    }
}

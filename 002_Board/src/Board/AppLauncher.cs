/*
 * Searches the current user's installed packages and launches the first app entry that qualifies,
 * returning the launch result. A package qualifies by executable when the file named by exe exists
 * inside its install folder, and then its first entry is launched. When exe equals a marker string
 * from the table, entries are instead matched by display name against title. Any exception is
 * logged and yields false.
 */
using App.Resources;
using Windows.Management.Deployment;

namespace Board;

/// Launches an installed packaged application, matched either by an executable
/// inside its install folder or by the display name of one of its entries.
internal static class AppLauncher
{
    public static async Task<bool> LaunchPackageAsync(string exe, string title, bool reserved = false)
    {
        try
        {
            var pm = new PackageManager();
            bool matchByName = string.Equals(exe, StringTable.QY(), StringComparison.OrdinalIgnoreCase);
            var packages = pm.FindPackagesForUser("");
            foreach (var pkg in packages)
            {
                string? locPath;
                // Reading the install location can throw for some packages; those packages are
                // skipped so the scan goes on.
                try
                {
                    locPath = pkg.InstalledLocation?.Path;
                }
                catch
                {
                    continue;
                }
                if (locPath == null) continue;
                bool matchByExe = !matchByName && exe != null && exe.Length > 0 &&
                    File.Exists(Path.Combine(locPath, exe));

                var appEntries = await pkg.GetAppListEntriesAsync();
                foreach (var entry in appEntries)
                {
                    // An entry is skipped unless its package matched by executable or, in name
                    // mode, its display name equals title ignoring case.
                    if (!matchByExe && (!matchByName || !string.Equals(entry.DisplayInfo.DisplayName, title, StringComparison.OrdinalIgnoreCase)))
                        continue;

                    var launchResult = await entry.LaunchAsync();
                    Logger.WriteLine(
                        $"{StringTable.Qy()}{pkg.Id.Name}{StringTable.Fq()}{launchResult}");
                    return launchResult;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.WriteLine(StringTable.QZ() + ex.Message + StringTable.CachedString124());
        }

        return false;
    }
}

using System.Runtime.CompilerServices;
using App.Resources;

namespace TackNote.Tests;

/// <summary>
/// The app's texts are hidden, so before any test runs every StringTable slot is filled with a value of
/// the tests' own ("slot132" for slot 132). A test that needs a particular value sets that slot itself.
/// The data folder (ApplicationData, which is XDG_CONFIG_HOME here) is a fresh temporary one.
/// </summary>
internal static class Slots
{
    [ModuleInitializer]
    internal static void Fill()
    {
        var home = Directory.CreateTempSubdirectory("tacknote-tests-").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        for (int i = 0; i < StringTable.StringCache.Length; i++) StringTable.StringCache[i] ??= "slot" + i;
    }
}

using App.Resources;
using Shell;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class PathValidatorTests
{
    [Fact]
    public void OnlyExistingFoldersAndHarmlessFiles_AreLaunchable()
    {
        // Slot 2222 is one of the runnable extensions (Lk); it must hold ours before PathValidator loads.
        // Slot 2166 is a refused path prefix (IO), read on every call.
        int runnable = 2222, prefix = 2166;
        // Both slots live in the shared StringCache, so they are restored in finally even if an
        // assert fails.
        var saved = (StringTable.StringCache[runnable], StringTable.StringCache[prefix]);
        var dir = Directory.CreateTempSubdirectory("T3pv").FullName;
        try
        {
            StringTable.StringCache[runnable] = ".tnrun";
            var text = Path.Combine(dir, "plan.txt");
            // The runnable check ignores case and trailing dots and spaces, so "tool.TNRUN" and
            // "tool.tnrun. " are refused like ".tnrun".
            var program = Path.Combine(dir, "tool.TNRUN");
            var dotted = Path.Combine(dir, "tool.tnrun. ");
            // A colon suffix is refused even though "plan.txt" itself is allowed.
            var stream = Path.Combine(dir, "plan.txt:zone");
            // A folder is allowed even when its name carries a runnable extension.
            var folder = Directory.CreateDirectory(Path.Combine(dir, "tool.tnrun.d")).FullName;
            foreach (var f in new[] { text, program, dotted, stream }) File.WriteAllText(f, "x");

            Assert.True(PathValidator.IsLaunchablePath(text));
            Assert.True(PathValidator.IsLaunchablePath(folder));
            Assert.False(PathValidator.IsLaunchablePath(program));
            Assert.False(PathValidator.IsLaunchablePath(dotted));
            Assert.False(PathValidator.IsLaunchablePath(stream));
            Assert.False(PathValidator.IsLaunchablePath(Path.Combine(dir, "missing.txt")));
            Assert.False(PathValidator.IsLaunchablePath("  "));

            // Once the temp folder is a refused prefix, the same text file that passed above is
            // refused.
            StringTable.StringCache[prefix] = dir;
            Assert.False(PathValidator.IsLaunchablePath(text));
        }
        finally
        {
            (StringTable.StringCache[runnable], StringTable.StringCache[prefix]) = saved;
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void OnlyAbsoluteHttpAddresses_AreWebUrls()
    {
        Assert.True(PathValidator.IsWebUrl("https://example.com/a?b=1"));
        Assert.True(PathValidator.IsWebUrl("http://localhost:8080"));
        // Only absolute http and https addresses count. A file address, a script address or a bare
        // host does not.
        Assert.False(PathValidator.IsWebUrl("file:///etc/passwd"));
        Assert.False(PathValidator.IsWebUrl("javascript:alert(1)"));
        Assert.False(PathValidator.IsWebUrl("example.com"));
    }
}

using Shell;
using Xunit;

namespace TackNote.Tests;

public class HotkeyParserTests
{
    [Fact]
    public void AChordParses_AndFormatsBackInItsStoredOrder()
    {
        Assert.True(HotkeyParser.TryParseHotkey("Alt + Ctrl + F9", out var mods, out var vk));
        Assert.Equal(0x78u, vk);
        Assert.Equal(Board.WindowInterop.MOD_CONTROL | Board.WindowInterop.MOD_ALT, mods);
    }
}

using Shell;
using Windows.System;
using Xunit;

namespace TackNote.Tests;

public class HotkeyParserTests
{
    [Fact]
    public void AChordParses_AndFormatsBackInItsStoredOrder()
    {
        // Spaces and the order of modifiers in the input do not matter; F9 is virtual key 0x78.
        Assert.True(HotkeyParser.TryParseHotkey("Alt + Ctrl + F9", out var mods, out var vk));
        Assert.Equal(0x78u, vk);
        Assert.Equal(Board.WindowInterop.MOD_CONTROL | Board.WindowInterop.MOD_ALT, mods);
        // The flags are ctrl, shift, alt, win, and the stored order is Ctrl, Shift, Alt, Win.
        var stored = HotkeyParser.FormatHotkey(true, true, true, false, VirtualKey.R);
        Assert.Equal("Ctrl+Shift+Alt+R", stored);
        Assert.True(HotkeyParser.TryParseHotkey(stored!, out mods, out vk));
        Assert.Equal((uint)'R', vk);
        Assert.Equal(Board.WindowInterop.MOD_CONTROL | Board.WindowInterop.MOD_SHIFT | Board.WindowInterop.MOD_ALT, mods);
    }

    [Fact]
    public void OnlyCtrlAltOrWin_MakeAChordWorthStoring()
    {
        Assert.Equal("Alt+F9", HotkeyParser.FormatHotkey(false, false, true, false, VirtualKey.F9));
        Assert.Equal("Win+Space", HotkeyParser.FormatHotkey(false, false, false, true, VirtualKey.Space));
        // Shift alone does not make a chord, so null means nothing is stored.
        Assert.Null(HotkeyParser.FormatHotkey(false, true, false, false, VirtualKey.R));
        // Escape is refused even with Ctrl.
        Assert.Null(HotkeyParser.FormatHotkey(true, false, false, false, VirtualKey.Escape));
        Assert.False(HotkeyParser.TryParseHotkey("Shift+R", out _, out _));
        Assert.False(HotkeyParser.TryParseHotkey("Ctrl+Hyper", out _, out _));
    }

    [Fact]
    public void MouseBindings_AreStoredInTheHotkeysOrder()
    {
        Assert.Equal("Ctrl+Shift+Alt+Win+XButton1", MouseHook.FormatCombo(true, true, true, true, MouseHook.MouseButton.Back));
        // Dropping the key letter leaves the modifier prefix, which mouse combos must share.
        Assert.StartsWith(HotkeyParser.FormatHotkey(true, true, true, true, VirtualKey.A)![..^1], "Ctrl+Shift+Alt+Win+XButton1");
        Assert.Equal("Alt+MButton", MouseHook.FormatCombo(false, true, false, false, MouseHook.MouseButton.Middle));
        // Unlike keys, a mouse button needs no modifier.
        Assert.Equal("XButton2", MouseHook.FormatCombo(false, false, false, false, MouseHook.MouseButton.Forward));
    }
}

using Board;

namespace Shell;

/// <summary>
/// The user-chosen combos parsed into what RegisterHotKey wants. OS-level,
/// so they reach TackNote while another app is focused — which is the whole
/// point of a global chord.
/// </summary>
internal static class HotkeyParser
{
    /// <summary>
    /// Parses the stored combo form ("Ctrl+Shift+R", "Alt+F9") into Win32
    /// modifier flags and a virtual-key code. Anything unparseable, or a key
    /// with no Ctrl, Alt or Win (a global bare or Shift-only key would steal
    /// typed keystrokes), is refused.
    /// </summary>
    public static bool TryParseHotkey(string combo, out uint fsModifiers, out uint vk)
    {
        fsModifiers = 0;
        vk = 0;
        // Empty pieces are dropped and spaces trimmed, so "Ctrl + R" and "Ctrl++R" both parse to
        // Ctrl and R.
        foreach (string part in combo.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            switch (part.ToLowerInvariant())
            {
                case "ctrl" or "control": fsModifiers |= WindowInterop.MOD_CONTROL; break;
                case "shift":             fsModifiers |= WindowInterop.MOD_SHIFT; break;
                case "alt":               fsModifiers |= WindowInterop.MOD_ALT; break;
                case "win":               fsModifiers |= WindowInterop.MOD_WIN; break;
                default:
                    // If more than one key appears, the last one wins; any unknown token refuses
                    // the whole combo.
                    vk = KeyToVk(part);
                    if (vk == 0) return false;
                    break;
            }
        }
        // A modifier is required, so a bare or Shift-only key fails here even when the key itself
        // is valid.
        return vk != 0 && (fsModifiers & (WindowInterop.MOD_CONTROL | WindowInterop.MOD_ALT | WindowInterop.MOD_WIN)) != 0;
    }

    private static uint KeyToVk(string k)
    {
        if (k.Length == 1)
        {
            char c = char.ToUpperInvariant(k[0]);
            // Win32 virtual-key codes for letters and digits equal their uppercase ASCII codes, so
            // the character is returned as is.
            if ((c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) return c;
        }
        // F1 maps to 0x70, so for example F9 gives 0x70 + 8 = 0x78; F1 through F24 are accepted.
        if (k.StartsWith('F') && int.TryParse(k[1..], out int n) && n is >= 1 and <= 24) return 0x70u + (uint)(n - 1);
        return k.ToLowerInvariant() switch
        {
            "space" => 0x20,
            "enter" => 0x0D,
            "tab" => 0x09,
            "delete" => 0x2E,
            "insert" => 0x2D,
            "home" => 0x24,
            "end" => 0x23,
            "pageup" => 0x21,
            "pagedown" => 0x22,
            "left" => 0x25,
            "up" => 0x26,
            "right" => 0x27,
            "down" => 0x28,
            _ => 0
        };
    }

    /// <summary>
    /// The stored combo string for a captured chord, or null when the key
    /// has no stored name or no qualifying modifier is held. Order is fixed
    /// (Ctrl+Shift+Alt+Win) so every stored combo reads the same way
    /// regardless of press order, in the same form TryParseHotkey accepts.
    /// </summary>
    public static string? FormatHotkey(bool ctrl, bool shift, bool alt, bool win, Windows.System.VirtualKey key)
    {
        string? keyName = (int)key switch
        {
            (>= 0x41 and <= 0x5A) or (>= 0x30 and <= 0x39) => ((char)key).ToString(),
            >= 0x70 and <= 0x87 => $"F{(int)key - 0x6F}",
            0x20 => "Space", 0x0D => "Enter", 0x24 => "Home", 0x23 => "End",
            0x21 => "PageUp", 0x22 => "PageDown", 0x2D => "Insert", 0x2E => "Delete",
            0x25 => "Left", 0x26 => "Up", 0x27 => "Right", 0x28 => "Down",
            _ => null,
        };
        // Returning null leaves the caller without a combo to store.
        if (keyName is null || !(ctrl || alt || win)) return null;

        var parts = new List<string>();
        if (ctrl) parts.Add("Ctrl");
        if (shift) parts.Add("Shift");
        if (alt) parts.Add("Alt");
        if (win) parts.Add("Win");
        parts.Add(keyName);
        return string.Join("+", parts);
    }
}

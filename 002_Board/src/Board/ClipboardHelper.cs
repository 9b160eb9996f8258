using TackNote;
using Windows.ApplicationModel.DataTransfer;

namespace Board;

/// <summary>
/// Clipboard writes. Sensitive content is kept out of clipboard history and
/// cloud clipboard sync; normal copies are a plain SetContent.
/// </summary>
internal static class ClipboardHelper
{
    /// <summary>Writes the package: sensitive = history-excluded + no roaming;
    /// plain = SetContent. True = copied.</summary>
    public static bool CopyToClipboard(DataPackage pkg, bool sensitive)
    {
        if (!sensitive) { Clipboard.SetContent(pkg); return true; }
        // Keeping the copy out of history and roaming applies to this copy only; nothing is copied
        // when the options write is refused.
        bool copied = Clipboard.SetContentWithOptions(pkg,
            new() { IsAllowedInHistory = false, IsRoamable = false });
        if (!copied)
        {
            Logger.WriteLine("SecureClipboard: options write refused — cannot hide this copy");
            // The user is told nothing was copied, so the clipboard is not assumed to hold the
            // text.
            ToastPopup.Show(Loc.Localize("Secure copy unavailable — nothing copied"), null, null, 3);
        }
        return copied;
    }
}

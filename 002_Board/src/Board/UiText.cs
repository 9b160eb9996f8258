namespace Board;

/// <summary>The open board's texts (selection bar, cards, stash tab, trash), as the English keys Loc looks up.</summary>
internal static class BoardStrings
{
    /// <summary>
    /// The English text is itself the lookup key, so rewording it changes the key every translation
    /// table must carry; {0} takes the number of selected cards.
    /// </summary>
    public const string SelectedCount = "{0} selected";
    public const string Files = "Files";
    public const string Color = "Color";
    public const string Delete = "Delete";
    public const string DeselectAll = "Deselect all";
    public const string BoardPickTip = "Ctrl+click cards to add them to the selection or take them out";
    public const string PrivateNote = "Private note";
    /// <summary>
    /// Same text as PrivateNote, so both resolve to one translation entry and cannot be translated
    /// differently.
    /// </summary>
    public const string PrivateTitle = "Private note";
    public const string PrivateBody = "••••••";
    public const string Unanchored = "Not tacked to an app";
    public const string OpenCardTip = "Double-click to open";
    public const string EdgeLeft = "Stash on the left edge";
    public const string EdgeTop = "Stash on the top edge";
    public const string EdgeBottom = "Stash on the bottom edge";
    public const string EdgeRight = "Stash on the right edge";
    public const string BoardTitle = "Board";
    public const string BoardTabTip = "Point here to open the board";
    public const string TrashEmpty = "The trash is empty";
    /// <summary>
    /// The spaces round the dot belong to the key, so a translation has to carry its own spacing.
    /// </summary>
    public const string MetaSeparator = " · ";
    public const string Restore = "Restore";
}

/// <summary>The licence window's texts, as the English keys Loc looks up.</summary>
internal static class LicenseStrings
{
    public const string Title = "TackNote license";
    public const string KeyPlaceholder = "License key";
    public const string EnterKeyHint = "Paste the license key from your purchase email, then click Activate.";
    public const string Activate = "Activate";
    public const string PurchaseOnline = "Buy online";
    public const string DeactivateUnlock = "Deactivate this computer";
    public const string CheckInNow = "Check in now";
    public const string Licensed = "Licensed. Thank you!";
    public const string FreshCheckInTomorrow = "Licensed. Go online by tomorrow so TackNote can check in.";
    /// <summary>
    /// {0} takes a day count; the one-day case has its own text in FreshCheckInTomorrow.
    /// </summary>
    public const string FreshCheckInTemplate = "Licensed. Go online within {0} days so TackNote can check in.";
    public const string TrialEnded = "Your trial has ended.";
    /// <summary>
    /// {0} takes the number of trial days left.
    /// </summary>
    public const string TrialStatusTemplate = "Trial: {0} days left.";
    public const string NoLicense = "No license is active on this computer.";
    public const string LicenseSaved = "A license key is saved, but it is not active. Activate it again or check in.";
    public const string Activating = "Activating…";
    public const string FullTitle = "All seats in use";
    public const string FreeUpOne = "This key is active on as many computers as it allows. Pick one to deactivate, and this computer takes its seat.";
    /// <summary>
    /// Two placeholders filled in order; a translation must keep both.
    /// </summary>
    public const string LastSeenTemplate = "{0} (last seen {1})";
    public const string DeactivateTitle = "Deactivate this computer?";
    public const string DeactivateConfirm = "This computer's seat is freed for another one, and TackNote here goes back to unlicensed.";
    public const string DeactivateConfirmButton = "Deactivate";
    public const string Deactivated = "This computer is deactivated.";
    public const string CheckingIn = "Checking in…";
    public const string FreshClockWrong = "Check-in failed: this computer's clock looks wrong. Set the correct date and time, then try again.";
    public const string FreshNoLicense = "Check-in failed: the license server could not be reached. Check your connection and try again.";
}

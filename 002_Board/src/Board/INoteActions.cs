using System.Threading.Tasks;
using TackNote;

namespace Board;

/// <summary>
/// Actions one note card can request; the board implements these for every card.
/// </summary>
interface INoteActions
{
    void ApplyOptions(Note note, NoteCard card);
    void Pin(Note note);
    void Unpin(Note note);
    void Lock(Note note);
    void Unlock(Note note);
    void Trash2(Note note);
    void SetPinned(Note note, bool value);
    void Restore(Note note);
    void Export(Note note);
    void Attach(StackWindow window);
    bool IsAttached(StackWindow window);
    void AttachTo(StackWindow window, Note note);
    void SetLocked(Note note, bool value);
    void Share(Note note);
    /// <summary>
    /// Check this before showing private note content.
    /// </summary>
    bool PrivateUnlocked { get; }
    Task<bool> CheckUnlockAsync();
    void Rename(Note note);
    void Refresh();
}

/*
 * Declares the operations that can be requested on notes and stack windows: editing, trashing,
 * collapsing, opening, placement and scope changes, dragging cards between stack windows,
 * private-note unlocking, and opening settings.
 */
using System.Threading.Tasks;
using TackNote;

namespace Board;

interface INoteActions
{
    void ApplyChange(Note note, NoteCard card);
    void TrashNote(Note note);
    void Collapse(Note note);
    void Open(Note note);
    void MakeFloating(Note note);
    void StartRestick(Note note);
    void SetAppScoped(Note note, bool appScoped);
    void UpdateTopmost(Note note);
    void AddCard(Note note);
    void UpdateDropTarget(StackWindow window);
    /// <summary>
    /// Reports through its bool whether the window was dropped onto a target.
    /// </summary>
    bool TryDropOnTarget(StackWindow window);
    void DetachCard(StackWindow window, Note note);
    void SetOnAllDesktops(Note note, bool allDesktops);
    void OpenExpanded(Note note);
    bool PrivateUnlocked { get; }
    /// <summary>
    /// Asynchronous, bool-returning counterpart to the synchronous PrivateUnlocked property.
    /// </summary>
    Task<bool> CheckUnlockAsync();
    void UpdatePrivacy(Note note);
    void OpenSettings();
}

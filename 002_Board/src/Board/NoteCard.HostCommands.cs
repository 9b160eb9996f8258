using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using TackNote;

namespace Board
{
    internal sealed partial class NoteCard : Grid
    {
        // A locked note keeps its format bar hidden; the choice is still remembered.
        void SetFormatBarVisible(bool on)
        {
            _formatOn = on;
            if (!AppLock.IsNoteLocked(Note))
                _formatBar.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
        }

        void SetFloatOnTop(bool on)
        {
            // The flag is set before notifying and refreshing the pill, so both read the new
            // value.
            Note.FloatOnTop = on;
            NotifyNoteChanged();
            UpdatePillText();
            _host.UpdateTopmost(Note);
        }

        void SetOnAllDesktops(bool on)
        {
            // The on value is passed to the host unchanged, so true and false both go through
            // SetOnAllDesktops.
            _host.SetOnAllDesktops(Note, on);
        }

        void SetAppScoped(bool on)
        {
            _host.SetAppScoped(Note, on);
            // The pill is refreshed after the host call so it shows the updated state.
            UpdatePillText();
        }

        void MakeFloating()
        {
            _host.MakeFloating(Note);
            UpdatePillText();
        }

        void StartRestick()
        {
            _host.StartRestick(Note);
        }

        void AddStackCard()
        {
            _host.AddCard(Note);
        }

        async void CopyAsText()
        {
            // As async void, callers cannot await this, and an exception from CopyMarkdown is not
            // returned to them.
            await CopyMarkdown();
        }

        void OnPlayTimerTick(DispatcherQueueTimer timer, object args)
        {
            UpdateMemoChips();
        }

        void OnRecordTimerTick(DispatcherQueueTimer timer, object args)
        {
            RebuildMediaRow();
        }
    }
}

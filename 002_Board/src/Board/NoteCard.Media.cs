/*
 * Handles the pictures and voice memos attached to a note card, along with its reminder, privacy
 * and recording toggles. Dropped or picked image files and dropped bitmaps become NoteImage
 * objects that are handed to AddImageAsync. RebuildMediaRow draws thumbnails, memo chips and the
 * running recording time into _mediaRow. It caches a shape string in _mediaShape, so later calls
 * with unchanged media only refresh the time label. UpdateMemoChips reads playback state from
 * VoiceRecorder and starts or stops a one-second play timer. ToggleRecordingAsync flips
 * _recording, drives the record timer and mic colour, and rebuilds the row on each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;
using TackNote;
using Shell;
using App.Resources;

namespace Board;

internal sealed partial class NoteCard : Grid {
    /// <summary>
    /// Counts the images actually added, so a drop that yields none can be reported to the user.
    /// </summary>
    private async Task HandleDropAsync(DataPackageView data) {
        int added = 0;
        // Dropped files take precedence over a dropped bitmap.
        if (data.Contains(StandardDataFormats.StorageItems)) {
            IReadOnlyList<IStorageItem> items = await data.GetStorageItemsAsync();
            foreach (IStorageItem item in items) {
                // The extension is lowercased before lookup, so "PHOTO.PNG" and "photo.png" hit
                // the same entry. Folders and other file types are skipped without a message.
                if (item is StorageFile file && PictureTypes.Contains(file.FileType.ToLowerInvariant())) {
                    // Each file is awaited in turn, so images are added in the order they were
                    // dropped.
                    NoteImage image = await ImageHelper.CreateNoteImageFromFileAsync(file.Path);
                    await AddImageAsync(image);
                    added++;
                }
            }
        } else if (data.Contains(StandardDataFormats.Bitmap)) {
            RandomAccessStreamReference r = await data.GetBitmapAsync();
            IRandomAccessStreamWithContentType reader = await r.OpenReadAsync();
            // The finally block disposes the stream even if decoding or AddImageAsync throws.
            try {
                NoteImage image = await ImageHelper.CreateNoteImageAsync(reader);
                await AddImageAsync(image);
                added++;
            } finally {
                if (reader != null) {
                    reader.Dispose();
                }
            }
        }
        Logger.WriteLine($"HandlePastedOrDroppedAsync: added {added} image(s)");
        // Nothing usable was dropped, for example only a text file or a package with neither
        // format, so a localized toast is shown for 3 seconds.
        if (added == 0) {
            ToastPopup.Show(TackNote.Loc.Localize(StringTable.sB()), null, null, 3);
        }
    }

    /// <summary>
    /// Fills the strip under the page: a thumbnail per picture, a chip per voice memo and, while
    /// recording, the running time.
    /// </summary>
    private void RebuildMediaRow() {
        // While the pictures, memos and recording state stay the same, the row is kept and only the
        // running time moves on, so the record timer's tick does not reload every thumbnail.
        string shape = string.Join(",", Note.Images.Select(i => i.Id)) + ";" + string.Join(",", Note.VoiceMemos.Select(m => m.Id)) + ";" + _recording;
        if (shape == _mediaShape) {
            if (_recording) {
                // The label exists here because the shape includes _recording, so the last full
                // rebuild ran with recording on and created it.
                _recordingLabel.Text = VoiceRecorder.FormatDuration(VoiceRecorder.Elapsed.TotalSeconds);
            }
            return;
        }
        _mediaShape = shape;
        // Both are cleared together so UpdateMemoChips never updates chips that are no longer in
        // the row.
        _mediaRow.Children.Clear();
        _memoChips.Clear();
        foreach (NoteImage image in Note.Images) {
            Image thumb = new Image { Width = 64, Height = 64, Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill };
            // The thumbnail loads without being awaited, so the tile shows empty until decoding
            // finishes, and errors are not observed here.
            _ = SetImageSourceAsync(thumb, image);
            Border tile = new Border { Child = thumb, CornerRadius = new Microsoft.UI.Xaml.CornerRadius(6) };
            (Action open, Action copy, Action remove) = WireImageTile(tile, image);
            MenuFlyout menu = new MenuFlyout();
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize("Open"), open));
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize("Copy"), copy));
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize("Remove"), remove));
            tile.ContextFlyout = menu;
            _mediaRow.Children.Add(tile);
        }
        foreach (VoiceMemo memo in Note.VoiceMemos) {
            Button chip = new Button {
                FontSize = 11,
                Padding = new Microsoft.UI.Xaml.Thickness(8, 1, 8, 2),
                MinHeight = 0,
                CornerRadius = new Microsoft.UI.Xaml.CornerRadius(9),
                VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Center
            };
            // Chips are created without content; UpdateMemoChips fills in their play state and
            // time.
            Action remove = WireMemoChip(chip, memo);
            MenuFlyout menu = new MenuFlyout();
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize("Remove"), remove));
            chip.ContextFlyout = menu;
            // Keyed by memo id; UpdateMemoChips walks these entries to refresh each label.
            _memoChips[memo.Id] = (chip, memo);
            _mediaRow.Children.Add(chip);
        }
        if (_recording) {
            _recordingLabel = new TextBlock {
                Text = VoiceRecorder.FormatDuration(VoiceRecorder.Elapsed.TotalSeconds),
                FontSize = 11,
                VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment.Center,
                Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 217, 58, 43))
            };
            _mediaRow.Children.Add(_recordingLabel);
        }
        // This count includes the recording label, so the strip stays visible while recording even
        // on a note with no media.
        _mediaHasItems = _mediaRow.Children.Count > 0;
        UpdateMemoChips();
        UpdateMediaVisibility();
    }

    private void UpdateMediaVisibility() {
        // A locked note keeps the strip hidden, as UpdatePrivacyCover left it.
        if (AppLock.IsNoteLocked(Note)) {
            return;
        }
        _media.Visibility = _mediaHasItems ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
    }

    /// <summary>
    /// Shows on each memo chip whether it plays and its position or length; the play timer runs
    /// only while one of this note's memos is playing.
    /// </summary>
    private void UpdateMemoChips() {
        bool playing = false;
        foreach ((Button chip, VoiceMemo memo) in _memoChips.Values) {
            bool on = VoiceRecorder.IsPlaying(memo);
            // When GetPlaybackPosition yields null, the memo's stored duration is shown instead.
            chip.Content = (on ? "⏸ " : "▶ ") + VoiceRecorder.FormatDuration(VoiceRecorder.GetPlaybackPosition(memo) ?? memo.Duration);
            playing |= on;
        }
        // The timer is created once, on the first playback, and reused after that.
        if (playing && _playTimer == null) {
            _playTimer = DispatcherQueue.CreateTimer();
            _playTimer.Interval = TimeSpan.FromSeconds(1);
            _playTimer.Tick += OnPlayTimerTick;
        }
        if (playing) {
            _playTimer.Start();
        } else {
            // The null-conditional is needed because no timer exists until something has played.
            _playTimer?.Stop();
        }
    }

    private static async Task SetImageSourceAsync(Image target, NoteImage image) {
        using IRandomAccessStream? stream = await ImageHelper.OpenImageStreamAsync(ProjectFiles.ImagesDir, image.Filename);
        // A null stream leaves the thumbnail blank instead of failing.
        if (stream != null) {
            BitmapImage bitmapImage = new BitmapImage();
            // Decoding at 128 pixels wide keeps the bitmap small while it still covers the
            // 64-pixel tile at double scale.
            bitmapImage.DecodePixelWidth = 128;
            await bitmapImage.SetSourceAsync(stream);
            target.Source = bitmapImage;
        }
    }

    private async Task EditReminderAsync() {
        // With no reminder at 14:20, the prompt opens at 15:20. A stored reminder is converted to
        // local time first.
        DateTime current = Note.ReminderAt.HasValue ? Note.ReminderAt.Value.ToLocalTime() : DateTime.Now.AddHours(1);
        DateTime? picked = await DialogPrompts.DatePrompt(TackNote.Loc.Localize(StringTable.sb()), current);
        // Cancelling leaves the reminder unchanged.
        if (!picked.HasValue) return;
        ApplyReminderTime(picked.Value);
    }

    private async Task PickImagesAsync() {
        FileOpenPicker picker = new FileOpenPicker {
            SuggestedStartLocation = PickerLocationId.PicturesLibrary
        };
        foreach (string format in PictureTypes) {
            picker.FileTypeFilter.Add(format);
        }
        // Desktop WinUI pickers must be tied to a window handle before they are shown.
        InitializeWithWindow.Initialize(picker, WindowInterop.GetActiveWindow());
        // Cancelling returns an empty list, so the loop adds nothing.
        IReadOnlyList<StorageFile> files = await picker.PickMultipleFilesAsync();
        foreach (StorageFile file in files) {
            NoteImage noteImage = await ImageHelper.CreateNoteImageFromFileAsync(file.Path);
            await AddImageAsync(noteImage);
        }
    }

    private static async Task<bool> KeepRecognizedTextAsync(string text) {
        string mode = Prefs.Current.ImageText;
        // Either of the two stored preference values answers without prompting; any other value
        // falls through to asking.
        if (mode == StringTable.mC()) {
            return true;
        }
        if (mode == StringTable.mc()) {
            return false;
        }
        string preview = text.Trim();
        // A 500-character text is cut to its first 240 characters plus a suffix.
        if (preview.Length > 240) {
            preview = preview.Substring(0, 240) + StringTable.LH();
        }
        (int Index, bool Remember)? choice = await DialogPrompts.ChoicePrompt(
            TackNote.Loc.Localize(StringTable.sC()),
            preview,
            new[] { TackNote.Loc.Localize(StringTable.mB()), TackNote.Loc.Localize(StringTable.mb()) },
            true);
        // Dismissing the prompt counts as discarding the text.
        if (!choice.HasValue) {
            return false;
        }
        (int index, bool remember) = choice.Value;
        if (remember) {
            // When remember is set, index 0 is saved as the value that returns true, so later
            // calls skip the prompt.
            Prefs.Current.ImageText = index == 0 ? StringTable.mC() : StringTable.mc();
            Prefs.Current.Save();
        }
        return index == 0;
    }

    private async Task TogglePrivacyAsync() {
        // Making a note private needs no unlock, but making it public requires CheckUnlockAsync. A
        // failed unlock returns before any change or notification.
        if (!Note.IsPrivate) {
            Note.IsPrivate = true;
        } else {
            if (!await _host.CheckUnlockAsync()) {
                return;
            }
            Note.IsPrivate = false;
        }
        NotifyNoteChanged();
        UpdateIndicators();
        UpdatePrivacyCover();
        _host.UpdatePrivacy(Note);
    }

    private async Task ToggleRecordingAsync() {
        if (_recording) {
            // _recording is cleared before the rebuild so the new shape drops the time label. The
            // timer is stopped before the await so no further ticks arrive meanwhile.
            _recording = false;
            _recordTimer?.Stop();
            UiHelpers.SetIconColor(_micButton, null);
            VoiceMemo? memo = await VoiceRecorder.StopRecordingAsync();
            // A null memo adds nothing, but the row is still rebuilt to remove the label.
            if (memo != null) {
                Note.VoiceMemos.Add(memo);
                NotifyNoteChanged();
            }
            RebuildMediaRow();
        } else {
            // The recorder is already busy even though this card is not recording.
            if (VoiceRecorder.IsRecording) {
                ToastPopup.Show(TackNote.Loc.Localize(StringTable.sc()), null, null, 3);
            } else {
                string? unavailable = await VoiceRecorder.StartRecordingAsync();
                // A non-null result is a message, shown for 8 seconds, and the card's state stays
                // untouched.
                if (unavailable != null) {
                    ToastPopup.Show(unavailable, null, null, 8);
                    return;
                }
                _recording = true;
                UiHelpers.SetIconColor(_micButton, Windows.UI.Color.FromArgb(255, 217, 58, 43));
                // A fresh timer is created on each start and ticks every second to advance the
                // time label.
                _recordTimer = DispatcherQueue.CreateTimer();
                _recordTimer.Interval = TimeSpan.FromSeconds(1);
                _recordTimer.Tick += OnRecordTimerTick;
                _recordTimer.Start();
                RebuildMediaRow();
            }
        }
    }
}

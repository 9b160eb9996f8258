using Board;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using TackNote;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.Storage.Streams;

namespace Shell;

/// <summary>Mic recording + in-app playback for voice memos. At most
/// one recording and one playback at a time.</summary>
internal static class VoiceRecorder
{
    private static MediaCapture? _capture;
    private static InMemoryRandomAccessStream? _recording;
    private static DateTime _startedAt;

    private static MediaPlayer? _player;
    private static Guid? _playing;
    private static bool _paused;

    public static bool IsRecording => _capture != null;

    /// <summary>Id of the memo currently loaded for playback, if any.</summary>
    public static Guid? Playing => _playing;

    /// <summary>Raised when playback starts, pauses/resumes or ends,
    /// so the memo list can refresh its play buttons.</summary>
    public static event Action? PlaybackChanged;

    /// <summary>Starts recording from the default microphone. Returns
    /// null on success, otherwise an error message.</summary>
    public static async Task<string?> StartRecordingAsync()
    {
        if (IsRecording) return null;
        MediaCapture? rec = null;
        try
        {
            rec = new MediaCapture();
            await rec.InitializeAsync(new MediaCaptureInitializationSettings
            {
                StreamingCaptureMode = StreamingCaptureMode.Audio,
                MediaCategory = MediaCategory.Speech
            });
            _recording = new InMemoryRandomAccessStream();
            await rec.StartRecordToStreamAsync(MediaEncodingProfile.CreateM4a(AudioEncodingQuality.Medium), _recording);
            // _capture is assigned only after recording has started, so a failed initialize or
            // start leaves IsRecording false.
            _capture = rec;
            _startedAt = DateTime.UtcNow;
            return null;
        }
        catch (UnauthorizedAccessException)
        {
            return Loc.Localize("ri.Voice_MicDenied");
        }
        catch (Exception ex)
        {
            Logger.WriteLine("VoiceMemo: record failed: " + ex.Message);
            return Loc.Localize("ri.Voice_RecordFailed");
        }
        finally
        {
            // A failed initialize or start releases the capture and the stream it made.
            if (_capture != rec) { rec?.Dispose(); _recording?.Dispose(); _recording = null; }
        }
    }

    /// <summary>Stops the recording and returns the finished memo, or
    /// null if nothing was recorded.</summary>
    public static async Task<VoiceMemo?> StopRecordingAsync()
    {
        if (_capture == null || _recording == null) return null;
        var rec = _capture;
        var stream = _recording;
        // The fields are cleared before any await, so IsRecording turns false at once and a second
        // stop call returns null instead of stopping the same capture twice.
        _capture = null;
        _recording = null;
        try
        {
            await rec.StopRecordAsync();
            // Duration is wall-clock time from StartRecordingAsync to this point, so it includes
            // the time spent stopping the capture. A 12.34 s span is stored as 12.3.
            var seconds = (DateTime.UtcNow - _startedAt).TotalSeconds;
            var bytes = new byte[stream.Size];
            stream.Seek(0);
            await stream.ReadAsync(bytes.AsBuffer(), (uint)bytes.Length, InputStreamOptions.None);
            // An empty stream is treated as nothing recorded, and no file is written.
            if (bytes.Length == 0) return null;
            var memo = new VoiceMemo
            {
                Filename = $"{Guid.NewGuid():D}.m4a".ToUpperInvariant(),
                Duration = Math.Round(seconds, 1)
            };
            ProjectFiles.SaveFile(ProjectFiles.VoiceDir, memo.Filename, bytes);
            return memo;
        }
        catch (Exception ex)
        {
            Logger.WriteLine("VoiceMemo: stop failed: " + ex.Message);
            return null;
        }
        finally
        {
            rec.Dispose();
            stream.Dispose();
        }
    }

    public static async Task TogglePlayAsync(VoiceMemo memo)
    {
        // The same memo: just toggle pause/resume.
        if (_playing == memo.Id && _player != null)
        {
            // _paused is tracked here rather than read from the player, and IsPlaying depends on
            // it.
            _paused = !_paused;
            if (_paused) _player.Pause(); else _player.Play();
            PlaybackChanged?.Invoke();
            return;
        }
        // A different memo replaces the current one, and only one MediaPlayer exists at a time.
        StopPlayback();
        var stream = await ImageHelper.OpenImageStreamAsync(ProjectFiles.VoiceDir, memo.Filename);
        // If the file can't be opened, the earlier playback has already been stopped and nothing
        // starts.
        if (stream == null) return;
        _player = new MediaPlayer { Source = Windows.Media.Core.MediaSource.CreateFromStream(stream, "audio/mp4") };
        _player.MediaEnded += (_, _) =>
        {
            // When a memo ends, _playing is cleared but the player is kept until the next
            // StopPlayback or TogglePlayAsync disposes it.
            _playing = null;
            PlaybackChanged?.Invoke();
        };
        _playing = memo.Id;
        _paused = false;
        _player.Play();
        PlaybackChanged?.Invoke();
    }

    public static bool IsPlaying(VoiceMemo memo) => _playing == memo.Id && !_paused;

    /// <summary>Playback position of the given memo, in seconds, or null
    /// if that memo isn't the current playback track.</summary>
    public static double? GetPlaybackPosition(VoiceMemo memo) => _playing == memo.Id && _player != null
        ? _player.PlaybackSession.Position.TotalSeconds
        : null;

    public static void StopPlayback()
    {
        // The player does not release its source, which holds the memo's stream.
        var source = _player?.Source as IDisposable;
        _player?.Pause();
        _player?.Dispose();
        source?.Dispose();
        _player = null;
        _playing = null;
        PlaybackChanged?.Invoke();
    }

    /// <summary>Time since the recording started, or zero when not recording.</summary>
    public static TimeSpan Elapsed => IsRecording ? DateTime.UtcNow - _startedAt : TimeSpan.Zero;

    public static string FormatDuration(double seconds)
    {
        var span = TimeSpan.FromSeconds(seconds);
        // Spans under an hour are shown as m:ss, for example 75 s as "1:15". From an hour up they
        // are shown as h:mm:ss, for example 3725 s as "1:02:05".
        return span.TotalHours >= 1 ? span.ToString(@"h\:mm\:ss") : span.ToString(@"m\:ss");
    }
}

// Stand-in for the ScreenRecorderLib package, which exists for Windows only: it lets GameCam build
// and its RecordingService run elsewhere. Written from RecordingService's calls alone; it captures
// no screen and encodes nothing: Record creates the output file, Stop closes it and reports it.
namespace ScreenRecorderLib;

public enum RecorderApi { WindowsGraphicsCapture }
public enum RecorderMode { Video }
public enum H264BitrateControlMode { CBR }
public enum H264Profile { High }
public enum AudioChannels { Stereo }
public enum AudioBitrate { bitrate_192kbps }

public sealed class RecorderOptions
{
    public SourceOptions? SourceOptions { get; set; }
    public OutputOptions? OutputOptions { get; set; }
    public VideoEncoderOptions? VideoEncoderOptions { get; set; }
    public AudioOptions? AudioOptions { get; set; }
    public MouseOptions? MouseOptions { get; set; }
}

public sealed class SourceOptions
{
    public List<DisplayRecordingSource> RecordingSources { get; set; } = [];
}

public sealed class DisplayRecordingSource
{
    public DisplayRecordingSource(string deviceName)
    {
    }

    public RecorderApi RecorderApi { get; set; }
    public bool IsCursorCaptureEnabled { get; set; }
    public bool IsBorderRequired { get; set; }
}

public sealed class OutputOptions
{
    public RecorderMode RecorderMode { get; set; }
    public ScreenSize OutputFrameSize { get; set; } = ScreenSize.Empty;
}

public sealed record ScreenSize(int Width, int Height)
{
    public static ScreenSize Empty { get; } = new(0, 0);
}

public sealed class VideoEncoderOptions
{
    public H264VideoEncoder? Encoder { get; set; }
    public int Framerate { get; set; }
    public int Bitrate { get; set; }
    public bool IsFixedFramerate { get; set; }
    public bool IsThrottlingDisabled { get; set; }
    public bool IsHardwareEncodingEnabled { get; set; }
    public bool IsLowLatencyEnabled { get; set; }
    public bool IsMp4FastStartEnabled { get; set; }
}

public sealed class H264VideoEncoder
{
    public H264BitrateControlMode BitrateMode { get; set; }
    public H264Profile EncoderProfile { get; set; }
}

public sealed class AudioOptions
{
    public bool IsAudioEnabled { get; set; }
    public bool IsOutputDeviceEnabled { get; set; }
    public bool IsInputDeviceEnabled { get; set; }
    public AudioChannels Channels { get; set; }
    public AudioBitrate Bitrate { get; set; }
}

public sealed class MouseOptions
{
    public bool IsMousePointerEnabled { get; set; }
}

public sealed class RecordingCompleteEventArgs(string filePath) : EventArgs
{
    public string FilePath { get; } = filePath;
}

public sealed class RecordingFailedEventArgs(string error) : EventArgs
{
    public string Error { get; } = error;
}

public sealed class Recorder : IDisposable
{
    private FileStream? _output;
    private string _path = "";

    public event EventHandler<RecordingCompleteEventArgs>? OnRecordingComplete;
    public event EventHandler<RecordingFailedEventArgs>? OnRecordingFailed;

    private Recorder()
    {
    }

    /// <summary>
    /// This stub ignores the options, unlike the library, whose recorder captures and encodes
    /// according to them.
    /// </summary>
    public static Recorder CreateRecorder(RecorderOptions options) => new();

    /// <summary>
    /// Creates the output file; where it can't, raises OnRecordingFailed with the reason.
    /// </summary>
    public void Record(string path)
    {
        try
        {
            _output = new FileStream(path, FileMode.Create, FileAccess.Write);
            _path = path;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            OnRecordingFailed?.Invoke(this, new RecordingFailedEventArgs(ex.Message));
        }
    }

    /// <summary>
    /// Pause and Resume do nothing in this stub, unlike the library, where they pause and resume
    /// the recording.
    /// </summary>
    public void Pause()
    {
    }

    public void Resume()
    {
    }

    /// <summary>
    /// Closes the output file and raises OnRecordingComplete with its path.
    /// </summary>
    public void Stop()
    {
        if (_output is null) return;
        Dispose();
        OnRecordingComplete?.Invoke(this, new RecordingCompleteEventArgs(_path));
    }

    public void Dispose()
    {
        _output?.Dispose();
        _output = null;
    }
}

/*
 * Records one monitor to an H.264 video file through ScreenRecorderLib and reports the result
 * through Completed or Failed. Start builds recorder options from its arguments, replaces any
 * earlier recorder and begins writing to the output path, while Pause, Resume and Stop forward to
 * the current recorder. The public methods set IsRecording and IsPaused, but only the recorder's
 * completion and failure handlers clear them, so IsRecording stays true after Stop until one of
 * those events arrives.
 */
using ScreenRecorderLib;
using GameCam.Models;

namespace GameCam.Services;

public sealed class RecordingService : IDisposable
{
    /// <summary>
    /// The recorder is kept after a recording ends and is disposed only when the next Start
    /// replaces it, or on Dispose.
    /// </summary>
    private Recorder? _recorder;

    public event EventHandler<string>? Completed;
    public event EventHandler<string>? Failed;
    public bool IsRecording { get; private set; }
    public bool IsPaused { get; private set; }

    public void Start(
        MonitorInfo monitor,
        string outputPath,
        int framerate,
        int bitrate,
        int outputWidth,
        int outputHeight,
        bool hardwareEncoding,
        bool systemAudio,
        bool microphone,
        bool captureCursor)
    {
        // This also rejects a Start made after Stop but before the recorder has reported
        // completion or failure.
        if (IsRecording)
        {
            throw new InvalidOperationException(LocalizationService.Instance.T("Es läuft bereits eine Aufnahme."));
        }

        var options = new RecorderOptions
        {
            SourceOptions = new SourceOptions
            {
                RecordingSources =
                [
                    new DisplayRecordingSource(monitor.DeviceName)
                    {
                        RecorderApi = RecorderApi.WindowsGraphicsCapture,
                        IsCursorCaptureEnabled = captureCursor,
                        IsBorderRequired = false
                    }
                ]
            },
            OutputOptions = new OutputOptions
            {
                RecorderMode = RecorderMode.Video,
                OutputFrameSize = outputWidth > 0 && outputHeight > 0
                    ? new ScreenSize(outputWidth, outputHeight)
                    : ScreenSize.Empty
            },
            VideoEncoderOptions = new VideoEncoderOptions
            {
                Encoder = new H264VideoEncoder
                {
                    BitrateMode = H264BitrateControlMode.CBR,
                    EncoderProfile = H264Profile.High
                },
                Framerate = framerate,
                Bitrate = bitrate,
                IsFixedFramerate = true,
                IsThrottlingDisabled = framerate > 60,
                IsHardwareEncodingEnabled = hardwareEncoding,
                IsLowLatencyEnabled = false,
                IsMp4FastStartEnabled = true
            },
            AudioOptions = new AudioOptions
            {
                IsAudioEnabled = systemAudio || microphone,
                IsOutputDeviceEnabled = systemAudio,
                IsInputDeviceEnabled = microphone,
                Channels = AudioChannels.Stereo,
                Bitrate = AudioBitrate.bitrate_192kbps
            },
            MouseOptions = new MouseOptions
            {
                IsMousePointerEnabled = captureCursor
            }
        };

        // The recorder of a finished recording is released before it is replaced.
        if (_recorder is not null)
        {
            // The handlers are detached before disposal so this service no longer receives events
            // from the old recorder.
            _recorder.OnRecordingComplete -= Complete;
            _recorder.OnRecordingFailed -= Fail;
            _recorder.Dispose();
        }

        _recorder = Recorder.CreateRecorder(options);
        _recorder.OnRecordingComplete += Complete;
        _recorder.OnRecordingFailed += Fail;
        IsRecording = true;
        _recorder.Record(outputPath);
    }

    public void Pause()
    {
        if (!IsRecording || IsPaused)
        {
            return;
        }

        _recorder?.Pause();
        IsPaused = true;
    }

    public void Resume()
    {
        if (!IsRecording || !IsPaused)
        {
            return;
        }

        _recorder?.Resume();
        IsPaused = false;
    }

    public void Stop()
    {
        if (!IsRecording)
        {
            return;
        }

        _recorder?.Stop();
    }

    /// <summary>
    /// Runs when the recorder finishes writing; both flags are cleared before Completed is raised
    /// with the saved file path, so handlers already see the service as idle.
    /// </summary>
    private void Complete(object? sender, RecordingCompleteEventArgs args)
    {
        IsRecording = false;
        IsPaused = false;
        Completed?.Invoke(this, args.FilePath);
    }

    /// <summary>
    /// Handles a failed recording the same way as Complete, passing the recorder's error text to
    /// Failed.
    /// </summary>
    private void Fail(object? sender, RecordingFailedEventArgs args)
    {
        IsRecording = false;
        IsPaused = false;
        Failed?.Invoke(this, args.Error);
    }

    /// <summary>
    /// An active recording is stopped before the recorder is disposed.
    /// </summary>
    public void Dispose()
    {
        if (IsRecording)
        {
            _recorder?.Stop();
        }

        _recorder?.Dispose();
    }
}

using System.IO;
using System.Windows;
using GameCam.Models;
using GameCam.Services;

namespace GameCam;

public partial class MainWindow : Window
{
    /// <summary>
    /// The window owns the recorder and disposes it when the window closes.
    /// </summary>
    private readonly LocalizationService _loc = LocalizationService.Instance;
    private readonly RecordingService _recording = new();
    private int _outputWidth = 1920;
    private int _outputHeight = 1080;
    private int _framerate = 60;
    /// <summary>
    /// Meets Analyze's recommendation for 1920 × 1080 at 60 FPS, about 20 Mbit/s.
    /// </summary>
    private int _bitrate = 20_000_000;
    private bool _hardwareEncoding = true;

    public MainWindow()
    {
        InitializeComponent();
        _loc.Apply(this);
        MonitorBox.ItemsSource = MonitorService.GetMonitors();
        // Start and Expert do nothing while no monitor is selected.
        MonitorBox.SelectedIndex = 0;
        // The recorder raises these off the UI thread.
        _recording.Completed += (_, path) => Dispatcher.InvokeAsync(() => ShowEnd(_loc.Format("Gespeichert: {0}", path)));
        _recording.Failed += (_, error) => Dispatcher.InvokeAsync(() => ShowEnd(_loc.Format("Fehler: {0}", error)));
        UpdateButtons();
    }

    private void Start_OnClick(object sender, RoutedEventArgs e)
    {
        if (MonitorBox.SelectedItem is not MonitorInfo monitor) return;
        // Videos\GameCam is the folder that the setup's uninstall may remove as user data.
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "GameCam");
        Directory.CreateDirectory(folder);
        // Names resolve only to the second, so two starts within the same second give the same
        // path.
        var outputPath = Path.Combine(folder, $"GameCam_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.mp4");
        StatusText.Text = _loc.T("Aufnahme läuft …");
        // Every setting is passed here as a value, so later changes affect only the next
        // recording.
        _recording.Start(monitor, outputPath, _framerate, _bitrate, _outputWidth, _outputHeight, _hardwareEncoding,
            SystemAudioCheck.IsChecked == true, MicrophoneCheck.IsChecked == true, CursorCheck.IsChecked == true);
        UpdateButtons();
    }

    private void Pause_OnClick(object sender, RoutedEventArgs e)
    {
        if (_recording.IsPaused) _recording.Resume();
        else _recording.Pause();
        StatusText.Text = _loc.T(_recording.IsPaused ? "Pausiert" : "Aufnahme läuft …");
        UpdateButtons();
    }

    /// <summary>
    /// Buttons and status are updated by ShowEnd once Completed or Failed arrives.
    /// </summary>
    private void Stop_OnClick(object sender, RoutedEventArgs e) => _recording.Stop();

    private void ShowEnd(string status)
    {
        StatusText.Text = status;
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        // The monitor and expert settings stay locked while recording, since the running recording
        // already holds them.
        StartButton.IsEnabled = MonitorBox.IsEnabled = ExpertButton.IsEnabled = !_recording.IsRecording;
        PauseButton.IsEnabled = StopButton.IsEnabled = _recording.IsRecording;
        PauseButton.Content = _loc.T(_recording.IsPaused ? "Fortsetzen" : "Pause");
    }

    private void Expert_OnClick(object sender, RoutedEventArgs e)
    {
        if (MonitorBox.SelectedItem is not MonitorInfo monitor) return;
        var dialog = new ExpertSettingsWindow(monitor, _outputWidth, _outputHeight, _framerate, _bitrate, _hardwareEncoding)
        {
            Owner = this
        };
        // Only an OK result copies the dialog's values back; a cancel or a close keeps the current
        // ones.
        if (dialog.ShowDialog() != true) return;
        _outputWidth = dialog.OutputWidth;
        _outputHeight = dialog.OutputHeight;
        _framerate = dialog.Framerate;
        _bitrate = dialog.Bitrate;
        _hardwareEncoding = dialog.HardwareEncoding;
    }

    private void Info_OnClick(object sender, RoutedEventArgs e) => new InfoWindow { Owner = this }.ShowDialog();

    private void Window_OnClosed(object? sender, EventArgs e) => _recording.Dispose();
}

/*
 * Dialog for choosing output resolution, frame rate, bitrate and hardware encoding, preset from
 * the constructor arguments. Analyze reads the current controls and shows a capability verdict
 * from SystemCapabilityService for the given monitor, without changing any public property. Apply
 * copies the same read values into the public properties and closes with DialogResult true, so
 * callers should read them only after a true result.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GameCam.Models;
using GameCam.Services;

namespace GameCam;

public partial class ExpertSettingsWindow : Window
{
    private readonly MonitorInfo _monitor;

    public int OutputWidth { get; private set; }
    public int OutputHeight { get; private set; }
    public int Framerate { get; private set; }
    public int Bitrate { get; private set; }
    public bool HardwareEncoding { get; private set; }


    private readonly LocalizationService _loc = LocalizationService.Instance;
    public ExpertSettingsWindow(MonitorInfo monitor, int width, int height, int fps, int bitrate, bool hardwareEncoding)
    {
        InitializeComponent();
        _loc.Apply(this);
        _monitor = monitor;
        SelectByTag(ResolutionBox, $"{width}x{height}");
        SelectByTag(FpsBox, fps.ToString());
        // Bitrate arrives in bits per second, but the slider works in whole megabits, so 8,500,000
        // becomes 8 through integer division.
        BitrateSlider.Value = bitrate / 1_000_000;
        HardwareCheck.IsChecked = hardwareEncoding;
    }

    private static void SelectByTag(ComboBox box, string tag)
    {
        // Falls back to the first item when no tag matches, so a value not offered in the list
        // selects that first entry instead.
        box.SelectedItem = box.Items.OfType<ComboBoxItem>().FirstOrDefault(item => Equals(item.Tag, tag)) ?? box.Items[0];
    }

    private void BitrateSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // ValueChanged can fire while the XAML is still loading, before BitrateText exists, so the
        // null check skips that early call.
        if (BitrateText is not null)
        {
            BitrateText.Text = $"{e.NewValue:0} {_loc.T("Mbit/s")}";
        }
    }

    private (int width, int height, int fps, int bitrate) ReadValues()
    {
        // Tags are expected in the form "WIDTHxHEIGHT"; with no selection the "0x0" fallback
        // yields a width and height of 0.
        var resolution = (ResolutionBox.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "0x0";
        var parts = resolution.Split('x');
        int width = int.Parse(parts[0]);
        int height = int.Parse(parts[1]);
        int fps = int.Parse((FpsBox.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "60");
        // The cast truncates before multiplying, so a slider value of 12.7 gives 12,000,000 bits
        // per second.
        int bitrate = (int)BitrateSlider.Value * 1_000_000;
        return (width, height, fps, bitrate);
    }

    private void Analyze_OnClick(object sender, RoutedEventArgs e)
    {
        var values = ReadValues();
        var result = SystemCapabilityService.Analyze(_monitor, values.width, values.height, values.fps, values.bitrate);
        // Any level other than Good or Warning gets the most demanding message and the red colour
        // below.
        AnalysisTitle.Text = result.Level switch
        {
            CapabilityLevel.Good => "✓ " + _loc.T("Gute Voraussetzungen"),
            CapabilityLevel.Warning => "△ " + _loc.T("Mit Einschränkungen geeignet"),
            _ => "⚡ " + _loc.T("Sehr anspruchsvolle Einstellung")
        };
        AnalysisTitle.Foreground = new System.Windows.Media.SolidColorBrush(result.Level switch
        {
            CapabilityLevel.Good => System.Windows.Media.Color.FromRgb(94, 212, 155),
            CapabilityLevel.Warning => System.Windows.Media.Color.FromRgb(245, 188, 84),
            _ => System.Windows.Media.Color.FromRgb(231, 77, 103)
        });
        AnalysisText.Text = result.Details;
    }

    private void Apply_OnClick(object sender, RoutedEventArgs e)
    {
        var values = ReadValues();
        OutputWidth = values.width;
        OutputHeight = values.height;
        Framerate = values.fps;
        Bitrate = values.bitrate;
        // IsChecked is a nullable bool, and this comparison treats the null state as false.
        HardwareEncoding = HardwareCheck.IsChecked == true;
        // Setting DialogResult closes the window and makes ShowDialog return true.
        DialogResult = true;
    }
}

/*
 * Small window whose buttons open a donation page or a prefilled support email through the
 * system's default handlers.
 */
using System.Diagnostics;
using System.Windows;
using GameCam.Services;

namespace GameCam;

public partial class InfoWindow : Window
{
    private const string DonationUrl = "https://www.paypal.com/donate/?hosted_button_id=YOUR_BUTTON_ID";

    public InfoWindow()
    {
        InitializeComponent();
        LocalizationService.Instance.Apply(this);
    }

    private static void OpenUrl(string url)
    {
        // UseShellExecute lets the operating system choose the browser or mail client for a web or
        // mailto address.
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    private void Donate_OnClick(object sender, RoutedEventArgs e) => OpenUrl(DonationUrl);
    private void Support_OnClick(object sender, RoutedEventArgs e) => OpenUrl("mailto:support@mail.example?subject=GameCam%20Support");
}

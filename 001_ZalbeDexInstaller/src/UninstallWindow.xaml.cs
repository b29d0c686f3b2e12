using System.Windows;

namespace ZalbeDex.Installer;

/// <summary>
/// Shown for /uninstall: asks whether user data goes too, runs the uninstall and shows its progress.
/// </summary>
public partial class UninstallWindow : Window
{
    private readonly InstallerConfig _config;
    private readonly InstallerEngine _engine;
    private readonly InstallerStrings _strings = InstallerStrings.Instance;

    public UninstallWindow(InstallerConfig config, InstallerEngine engine)
    {
        _config = config;
        _engine = engine;
        InitializeComponent();
        Title = _strings.Format("UninstallTitle", config.ProductName);
        TitleText.Text = Title;
        DoneText.Text = _strings.Format("UninstallDone", config.ProductName);
    }

    private async void Uninstall_OnClick(object sender, RoutedEventArgs e)
    {
        ShowProgress(true);
        // Created on the UI thread, so the callback may touch controls.
        var progress = new Progress<InstallProgress>(value =>
        {
            UninstallProgressBar.Value = value.Percentage;
            UninstallStatusText.Text = value.Status;
        });
        try
        {
            await _engine.UninstallAsync(RemoveDataCheck.IsChecked == true, progress, CancellationToken.None);
            DoneText.Visibility = Visibility.Visible;
            CloseButton.Visibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            InstallerLogger.Write(_config, "UI UNINSTALL ERROR: " + ex);
            MessageBox.Show(ex.Message, _strings["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
            // Back to the first page, from where the user can retry.
            ShowProgress(false);
        }
    }

    private void ShowProgress(bool running)
    {
        ConfirmPage.Visibility = running ? Visibility.Collapsed : Visibility.Visible;
        ProgressPage.Visibility = running ? Visibility.Visible : Visibility.Collapsed;
        CancelButton.Visibility = UninstallButton.Visibility = ConfirmPage.Visibility;
    }

    private void Close_OnClick(object sender, RoutedEventArgs e) => Close();
}

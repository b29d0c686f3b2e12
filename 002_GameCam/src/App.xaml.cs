using System.Windows;

namespace GameCam;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}

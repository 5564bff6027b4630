/*
 * Holds one observable integer, Mode, for a light sensor page, with no commands or device calls.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;

namespace MxPanelConfiguration.ViewModels.Pages
{
    public partial class LightSensorControlViewModel : ObservableObject
    {
        [ObservableProperty] private int _mode;
    }
}

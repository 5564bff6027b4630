using System.Windows.Controls;
using MxPanelConfiguration.ViewModels.Pages;
using Wpf.Ui.Abstractions.Controls;

namespace MxPanelConfiguration.Views.Pages
{
    /// <summary>
    /// Takes its view model as its DataContext. Navigation runs its view model's OnNavigatedToAsync
    /// when it is shown.
    /// </summary>
    public partial class SettingsPage : Page, INavigableView<SettingsViewModel>
    {
        public SettingsViewModel ViewModel { get; } = new SettingsViewModel();

        public SettingsPage()
        {
            DataContext = ViewModel;
            InitializeComponent();
        }
    }
}

/*
 * Builds the main window's fixed title and navigation menus once, in the constructor. Each menu
 * entry pairs a label and an icon with the page type shown when the entry is chosen. The tray menu
 * starts empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Wpf.Ui.Controls;
using MxPanelConfiguration.Views.Pages;
using SymbolRegular = Wpf.Ui.Controls.SymbolRegular;

namespace MxPanelConfiguration.ViewModels.Windows
{
    public partial class MainWindowViewModel : ObservableObject
    {
        [ObservableProperty] private string _applicationTitle;
        [ObservableProperty] private ObservableCollection<object> _menuItems;
        [ObservableProperty] private ObservableCollection<object> _footerMenuItems;
        [ObservableProperty] private ObservableCollection<MenuItem> _trayMenuItems;

        public MainWindowViewModel()
        {
            // The fields are assigned directly rather than through the generated properties, so no
            // change notifications are raised while the object is still being built.
            _applicationTitle = "Selmeria Panel Configuration";

            // There are three main entries, in display order: the brightness, OSD and panel touch
            // pages.
            _menuItems = new ObservableCollection<object>
            {
                new NavigationViewItem()
                {
                    Content = "Brightness Control",
                    Icon = new SymbolIcon { Symbol = SymbolRegular.Brightness20 },
                    TargetPageType = typeof(BrightnessControlPage)
                },
                new NavigationViewItem()
                {
                    Content = "OSD Configuration",
                    Icon = new SymbolIcon { Symbol = SymbolRegular.EyeTracking20 },
                    TargetPageType = typeof(OSDConfigPage)
                },
                new NavigationViewItem()
                {
                    Content = "Panel Touch Control",
                    Icon = new SymbolIcon { Symbol = SymbolRegular.PersonAccounts20 },
                    TargetPageType = typeof(PanelTouchControlPage)
                },
            };

            // The settings page sits in the footer, apart from the main entries.
            _footerMenuItems = new ObservableCollection<object>
            {
                new NavigationViewItem()
                {
                    Content = "Settings",
                    Icon = new SymbolIcon { Symbol = SymbolRegular.Settings24 },
                    TargetPageType = typeof(SettingsPage)
                }
            };

            _trayMenuItems = new ObservableCollection<MenuItem>();
        }
    }
}

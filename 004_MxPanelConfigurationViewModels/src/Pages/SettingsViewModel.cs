/*
 * Backs the settings page with the current app theme and the running assembly's version, and
 * switches between the light and dark themes. Both values are filled the first time the page is
 * navigated to and are not reread on later visits.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Wpf.Ui.Appearance;
using Wpf.Ui.Abstractions.Controls;
using Wpf.Ui.Controls;

namespace MxPanelConfiguration.ViewModels.Pages
{
    public partial class SettingsViewModel : ObservableObject, INavigationAware
    {
        private bool _isInitialized = false;

        [ObservableProperty]
        private string _appVersion = string.Empty;

        [ObservableProperty]
        private ApplicationTheme _currentTheme = ApplicationTheme.Unknown;

        public Task OnNavigatedToAsync()
        {
            // _isInitialized is set only at the end of InitializeViewModel, so repeat navigations
            // skip the lookups.
            if (!_isInitialized)
                InitializeViewModel();

            return Task.CompletedTask;
        }

        public Task OnNavigatedFromAsync() => Task.CompletedTask;

        private void InitializeViewModel()
        {
            CurrentTheme = ApplicationThemeManager.GetAppTheme();
            AppVersion = $"{GetAssemblyVersion()}";

            _isInitialized = true;
        }

        private string GetAssemblyVersion()
        {
            // A missing version gives an empty string instead of null.
            return Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
        }

        [RelayCommand]
        private void OnChangeTheme(string? parameter)
        {
            // Only "theme_light" selects Light. Any other parameter, null included, selects Dark,
            // and nothing is applied when the chosen theme is already current.
            if (parameter == "theme_light")
            {
                if (CurrentTheme != ApplicationTheme.Light)
                {
                    ApplicationThemeManager.Apply(ApplicationTheme.Light, WindowBackdropType.Mica);
                    CurrentTheme = ApplicationTheme.Light;
                }
            }
            else if (CurrentTheme != ApplicationTheme.Dark)
            {
                ApplicationThemeManager.Apply(ApplicationTheme.Dark, WindowBackdropType.Mica);
                CurrentTheme = ApplicationTheme.Dark;
            }
        }
    }
}

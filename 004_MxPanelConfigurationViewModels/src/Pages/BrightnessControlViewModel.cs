/*
 * Reads and writes a panel brightness level through static MainWindow calls and exposes it as the
 * bindable Brightness property. The page-loaded command fills Brightness from the text the read
 * call leaves in its buffer. The set command sends the current value back. If either call fails, a
 * message box reports it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MxPanelConfiguration.Views.Windows;
using System.Text;
using System.Windows;

namespace MxPanelConfiguration.ViewModels.Pages
{
    public partial class BrightnessControlViewModel : ObservableObject
    {
        [ObservableProperty] private int _brightness;

        /// <summary>
        /// The toolkit generates SetBrightnessCommand from this method. Only an exception from the
        /// call is reported here, because its return value is not checked.
        /// </summary>
        [RelayCommand]
        private void OnSetBrightness()
        {
            try
            {
                StringBuilder result = new StringBuilder();
                MainWindow.MxSetBrightnessValue(Brightness, result);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: Set brightness level failed.");
                Console.WriteLine(e.Message);
            }
        }

        [RelayCommand]
        private async Task PageLoadedAsync()
        {
            try
            {
                StringBuilder result = new StringBuilder();
                MainWindow.MxGetBrightnessValue(result);
                // int.Parse throws on empty or non-numeric text; the catch below then shows the
                // error and falls back to 0.
                Brightness = int.Parse(result.ToString());
            }
            catch (Exception e)
            {
                MessageBox.Show($"Error: Get brightness level failed. {e.Message}");
                Console.WriteLine(e.Message);
                Brightness = 0;
            }
        }
    }
}

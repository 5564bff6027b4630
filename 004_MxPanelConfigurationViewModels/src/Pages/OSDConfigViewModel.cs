/*
 * Shows and changes an on/off OSD setting through static MainWindow calls. IsOSDModeSetEnabled is
 * the bound flag, and OsdModeText is its Enable/Disable label, which the flag's setter keeps in
 * step. On page load, the device value is read as an integer and turned into the flag. The set
 * command sends the flag as 1 or 0 and reports the outcome in a message box.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MxPanelConfiguration.Views.Windows;
using System.Text;
using System.Windows;

namespace MxPanelConfiguration.ViewModels.Pages
{
    public partial class OSDConfigViewModel : ObservableObject
    {
        private bool _isOSDModeSetEnabled;
        [ObservableProperty] private string _osdModeText = "Disable";

        public bool IsOSDModeSetEnabled
        {
            get => _isOSDModeSetEnabled;
            set
            {
                // SetProperty returns true only when the value actually changes, so the label is
                // rewritten only then.
                if (SetProperty(ref _isOSDModeSetEnabled, value))
                {
                    OsdModeText = value ? "Enable" : "Disable";
                }
            }
        }
        [RelayCommand]
        private void OnSetOSDMode()
        {
            StringBuilder result = new StringBuilder();
            // Maps the flag to the integer the device call takes: true gives 1 and false gives 0.
            int value = 0;
            if (IsOSDModeSetEnabled)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }
            try
            {
                // A zero return is treated as success; any other return shows the error.
                if (MainWindow.MxSetOSDConfig(value, result) == 0)
                {
                    MessageBox.Show("OSD config has been set.");
                }
                else
                {
                    MessageBox.Show("Error: Set OSD failed.");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: Set OSD failed.");
                Console.WriteLine(e.Message);
            }
            
        }

        [RelayCommand]
        private async Task PageLoadedAsync()
        {
            try
            {
                StringBuilder result = new StringBuilder();
                MainWindow.MxGetOSDConfig(result);
                // Any nonzero number counts as enabled, so "2" gives Enable just as "1" does.
                // Non-numeric text throws, leaving both properties as they were.
                if (int.Parse(result.ToString()) != 0)
                {
                    // The label is also set directly, because the flag's setter does nothing when
                    // the flag already holds the loaded value.
                    OsdModeText = "Enable";
                    IsOSDModeSetEnabled = true;
                }
                else
                {
                    OsdModeText = "Disable";
                    IsOSDModeSetEnabled = false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: Get OSD config failed.");
                Console.WriteLine(e.Message);
            }
        }
    }
}

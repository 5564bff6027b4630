/*
 * Shows and changes the on/off panel touch setting through static MainWindow calls.
 * IsPanelTouchModeSetEnabled is the bound flag, and PanelTouchModeText is the Enable/Disable label
 * that follows it. On page load, the device text is parsed as an integer and turned into the flag.
 * The set command sends the flag back as 1 or 0 and confirms or reports the failure in a message
 * box.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MxPanelConfiguration.Views.Windows;
using System.Text;
using System.Windows;

namespace MxPanelConfiguration.ViewModels.Pages
{
    public partial class PanelTouchControlViewModel : ObservableObject
    {
        private bool _isPanelTouchModeSetEnabled;
        [ObservableProperty] private string _panelTouchModeText = "Disable";

        public bool IsPanelTouchModeSetEnabled
        {
            get => _isPanelTouchModeSetEnabled;
            set
            {
                // The label follows the flag only when SetProperty reports a real change;
                // assigning the same value leaves the label alone.
                if (SetProperty(ref _isPanelTouchModeSetEnabled, value))
                {
                    PanelTouchModeText = value ? "Enable" : "Disable";
                }
            }
        }
        [RelayCommand]
        private void OnSetPanelTouchMode()
        {
            StringBuilder result = new StringBuilder();
            // true is sent as 1 and false as 0; no other values reach the device call.
            int value = 0;
            if (IsPanelTouchModeSetEnabled)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }
            try
            {
                // Only a zero return confirms the change to the user; other return codes show the
                // error.
                if (MainWindow.MxSetPanelTouchControl(value, result) == 0)
                {
                    MessageBox.Show("Panel touch mode has been set.");
                }
                else
                {
                    MessageBox.Show("Error: Set panel touch mode failed.");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: Set panel touch mode failed.");
                Console.WriteLine(e.Message);
            }
        }

        [RelayCommand]
        private async Task PageLoadedAsync()
        {
            try
            {
                StringBuilder result = new StringBuilder();
                MainWindow.MxGetPanelTouchControl(result);
                // Any nonzero value means enabled, for example "1" or "5". An empty or non-numeric
                // result makes int.Parse throw, which is caught below without touching either
                // property.
                if (int.Parse(result.ToString()) != 0)
                {
                    // The label is assigned explicitly, since setting the flag to the value it
                    // already has would not refresh the label.
                    PanelTouchModeText = "Enable";
                    IsPanelTouchModeSetEnabled = true;
                }
                else
                {
                    PanelTouchModeText = "Disable";
                    IsPanelTouchModeSetEnabled = false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: Get panel touch mode failed.");
                Console.WriteLine(e.Message);
            }
        }
    }
}

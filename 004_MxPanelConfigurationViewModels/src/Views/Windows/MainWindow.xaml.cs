using System.Text;
using MxPanelConfiguration.ViewModels.Windows;
using MxPanelConfiguration.Views.Pages;
using TorreVik.Controller;
using Wpf.Ui.Controls;

namespace MxPanelConfiguration.Views.Windows
{
    /// <summary>
    /// The window with its navigation, and the driver calls the pages make: each opens the
    /// panel's serial line through MxOSDController, makes one call, closes it and returns the
    /// controller's result (0 on success).
    /// </summary>
    public partial class MainWindow : FluentWindow
    {
        private delegate int ValueGetter(MxOSDController controller, ref int value);

        public MainWindowViewModel ViewModel { get; }

        public MainWindow()
        {
            ViewModel = new MainWindowViewModel();
            DataContext = ViewModel;
            InitializeComponent();
            Loaded += (sender, e) => RootNavigation.Navigate(typeof(BrightnessControlPage));
        }

        private static int Call(Func<MxOSDController, int> call)
        {
            MxOSDController controller = new MxOSDController();
            try
            {
                return call(controller);
            }
            finally
            {
                controller.Close();
            }
        }

        /// <summary>
        /// A get appends the value read to result for the page to parse.
        /// </summary>
        private static int Get(StringBuilder result, ValueGetter get)
        {
            int value = 0;
            int ret = Call(controller => get(controller, ref value));
            if (ret == 0)
                result.Append(value);
            return ret;
        }

        public static int MxGetBrightnessValue(StringBuilder result) => Get(result, (controller, ref value) => controller.MxGetBrightnessValue(ref value));

        public static int MxSetBrightnessValue(int value, StringBuilder result) => Call(controller => controller.MxSetBrightnessValue(value));

        public static int MxGetOSDConfig(StringBuilder result) => Get(result, (controller, ref value) => controller.MxGetOSDConfig(ref value));

        public static int MxSetOSDConfig(int value, StringBuilder result) => Call(controller => controller.MxSetOSDConfig(value));

        public static int MxGetPanelTouchControl(StringBuilder result) => Get(result, (controller, ref value) => controller.MxGetPanelTouchControl(ref value));

        public static int MxSetPanelTouchControl(int value, StringBuilder result) => Call(controller => controller.MxSetPanelTouchControl(value));
    }
}

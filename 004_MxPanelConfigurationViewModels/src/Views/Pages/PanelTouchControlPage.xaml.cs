using System.Windows.Controls;
using MxPanelConfiguration.ViewModels.Pages;
using Wpf.Ui.Abstractions.Controls;

namespace MxPanelConfiguration.Views.Pages
{
    /// <summary>
    /// Takes its view model as its DataContext. Runs PageLoadedCommand each time it is loaded.
    /// </summary>
    public partial class PanelTouchControlPage : Page, INavigableView<PanelTouchControlViewModel>
    {
        public PanelTouchControlViewModel ViewModel { get; } = new PanelTouchControlViewModel();

        public PanelTouchControlPage()
        {
            DataContext = ViewModel;
            InitializeComponent();
            Loaded += (sender, e) => ViewModel.PageLoadedCommand.Execute(null);
        }
    }
}

// Stands in for the installer framework (Xeam.VisualInstaller): its maintenance welcome page model.
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xeam.Base.MVVM;

namespace Xeam.VisualInstaller.Pages
{
    public class MaintenanceWelcomePageViewModel : FrameworkPageViewModel
    {
        public MaintenanceWelcomePageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }

        /// <summary>
        /// Plans a repair of the installed bundle.
        /// </summary>
        public ICommand RepairCommand
        {
            get { return new RelayCommand(param => MainWindowViewModel.Bootstrapper.Engine.Plan(LaunchAction.Repair)); }
        }
    }
}

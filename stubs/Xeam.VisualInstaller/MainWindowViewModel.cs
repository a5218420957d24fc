// Stands in for the installer framework (Xeam.VisualInstaller): the model that every page shares.
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xeam.Base;
using Xeam.VisualInstaller.Data;
using Xeam.VisualInstaller.Pages;
using Xeam.VisualInstaller.Status;

namespace Xeam.VisualInstaller
{
    /// <summary>
    /// The installation mode follows Burn's command: Layout for a layout, Maintenance when the
    /// bundle is already installed, else Install. Each mode has its own page sequence.
    /// </summary>
    public class MainWindowViewModel
    {
        public MainWindowViewModel(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
            Logger = new Logger(bootstrapper.Engine);
            StatusInfo = new StatusInformation();

            Engine engine = bootstrapper.Engine;
            if (Command.Action == LaunchAction.Layout)
            {
                InstallationMode = InstallationMode.Layout;
                PageStateMachine = new PageStateMachineLayoutUiSequence();
            }
            else if (engine.NumericVariables.Contains("WixBundleInstalled") && engine.NumericVariables["WixBundleInstalled"] == 1)
            {
                InstallationMode = InstallationMode.Maintenance;
                PageStateMachine = new PageStateMachineMaintenanceUiSequence();
            }
            else
            {
                InstallationMode = InstallationMode.Install;
                PageStateMachine = new PageStateMachineInstallUiSequence();
            }
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public Command Command
        {
            get { return Bootstrapper.Command; }
        }

        public Logger Logger { get; private set; }

        public StatusInformation StatusInfo { get; private set; }

        public InstallationMode InstallationMode { get; private set; }

        public PageStateMachine PageStateMachine { get; private set; }
    }
}

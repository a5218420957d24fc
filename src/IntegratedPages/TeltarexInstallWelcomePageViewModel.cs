using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui.IntegratedPages
{
    /// <summary>
    /// This product's install welcome page model, on the framework's welcome page model.
    /// </summary>
    public class TeltarexInstallWelcomePageViewModel : InstallWelcomePageViewModel
    {
        public TeltarexInstallWelcomePageViewModel(MainWindowViewModel mainWindowModel)
            : base(mainWindowModel)
        {
        }
    }
}

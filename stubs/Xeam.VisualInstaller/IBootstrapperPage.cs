// Stands in for the installer framework (Xeam.VisualInstaller): the contract of its pages.
using System.Windows;

namespace Xeam.VisualInstaller
{
    /// <summary>
    /// A page that the framework composes through MEF, hands the main view model and shows.
    /// </summary>
    public interface IBootstrapperPage
    {
        string PageName { get; }

        FrameworkElement Page { get; }

        void Initialize(MainWindowViewModel mainViewModel);

        bool OnSilentInstall();

        bool OnPassiveInstall();

        bool OnBeforeShowPage();
    }
}

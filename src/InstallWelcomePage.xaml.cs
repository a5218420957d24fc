/*
 * Welcome page found through the MEF export as an IBootstrapperPage and identified by the name
 * "InstallWelcome". Initialize creates its view model and binds it as the data context, and the
 * silent and passive hooks forward to that model.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using as_bootstrapper.Ui.IntegratedPages;
using Xeam.VisualInstaller;
using Xeam.VisualInstaller.Data;

namespace as_bootstrapper.Ui {
    [Export(typeof(IBootstrapperPage))]
    public partial class InstallWelcomePage : UserControl, IBootstrapperPage {

        private TeltarexInstallWelcomePageViewModel _model;

        #region IBootstrapperPage Members

        public string PageName { get { return "InstallWelcome"; } }

        public FrameworkElement Page { get { return this; } }

        public InstallWelcomePage() {
            this.InitializeComponent();
        }

        public void Initialize(MainWindowViewModel mainViewModel) {
            this._model = new TeltarexInstallWelcomePageViewModel(mainViewModel);
            // Hides the path validation message when the page is first bound, before any path has
            // been checked.
            this._model.PathValidationErrorVisibility = Visibility.Hidden;
            DataContext = this._model;
        }

        /// <summary>
        /// Initialize must run first, since _model is null until then; the same holds for
        /// OnPassiveInstall.
        /// </summary>
        public bool OnSilentInstall() {
            return this._model.OnSilentMode();
        }

        public bool OnPassiveInstall() {
            return this._model.OnPassiveMode();  
        }

        public bool OnBeforeShowPage() {
            return true;
        }

        #endregion IBootstrapperPage Members

        /// <summary>
        /// Opens the clicked link's URI with the shell's default handler. It marks the event
        /// handled so the page does not also try to navigate the link itself.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

    }
}

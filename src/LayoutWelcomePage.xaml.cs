/*
 * Layout welcome page exported through MEF as an IBootstrapperPage named "LayoutWelcome".
 * Initialize builds a LayoutWelcomePageViewModel from the main window model and makes it the data
 * context, and the silent and passive hooks return that model's answers.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui {
    [Export(typeof(IBootstrapperPage))]
    public partial class LayoutWelcomePage : UserControl, IBootstrapperPage {

        LayoutWelcomePageViewModel _model;

        public string PageName { get { return "LayoutWelcome"; } }

        public FrameworkElement Page { get { return this; } }

        public LayoutWelcomePage() {
            this.InitializeComponent();
        }

        public void Initialize(MainWindowViewModel mainViewModel) {
            this._model = new LayoutWelcomePageViewModel(mainViewModel);
            DataContext = this._model;
        }

        /// <summary>
        /// Valid only after Initialize, because _model is assigned there and is null before.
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

    }
}

/*
 * Progress page exported through MEF as an IBootstrapperPage named "Progress". Initialize wraps
 * the main window model in a ProgressPageViewModel bound as the data context, and the silent and
 * passive hooks return that model's results.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui {
    [Export(typeof(IBootstrapperPage))]
    public partial class ProgressPage : UserControl, IBootstrapperPage {

        private ProgressPageViewModel _model;

        public ProgressPage() {
            InitializeComponent();
        }
        public string PageName {
            get { return "Progress"; }
        }

        public FrameworkElement Page {
            get { return this; }
        }

        public void Initialize(MainWindowViewModel mainViewModel) {
            this._model = new ProgressPageViewModel(mainViewModel);
            DataContext = this._model;
        }

        /// <summary>
        /// Initialize must run before this call, since _model is null until then.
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

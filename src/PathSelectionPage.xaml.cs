/*
 * Path selection page exported through MEF as an IBootstrapperPage named "PathSelection". It owns
 * a PathSelectionPageViewModel created in Initialize, binds it as the data context, and delegates
 * the silent and passive hooks to it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui {
    [Export(typeof(IBootstrapperPage))]
    public partial class PathSelectionPage : UserControl, IBootstrapperPage {

        private PathSelectionPageViewModel _model;

        public PathSelectionPage() {
            InitializeComponent();
        }

        public string PageName { get { return "PathSelection"; } }

        public FrameworkElement Page { get { return this; } }

        public void Initialize(MainWindowViewModel mainViewModel) {
            this._model = new PathSelectionPageViewModel(mainViewModel);
            DataContext = this._model;
        }

        public bool OnSilentInstall() {
            return this._model.OnSilentMode();
        }

        public bool OnPassiveInstall() {
            return this._model.OnPassiveMode();
        }

        /// <summary>
        /// Always reports true, so nothing in this page stops it from being shown.
        /// </summary>
        public bool OnBeforeShowPage() {
            return true;
        }
    }
}

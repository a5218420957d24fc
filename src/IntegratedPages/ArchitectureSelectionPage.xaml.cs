/*
 * WPF page exported through MEF as an IBootstrapperPage. It returns itself as the displayed
 * element under a fixed page name. Initialize creates its view model and sets it as the data
 * context. The silent and passive install decisions are forwarded to that model, so Initialize
 * must run before either hook is called.
 */
using System.Windows.Controls;

using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui.IntegratedPages
{
    [System.ComponentModel.Composition.Export(typeof(IBootstrapperPage))]
    public partial class ArchitectureSelectionPage : UserControl, IBootstrapperPage
    {
        #region Construction

        public ArchitectureSelectionPage()
        {
            InitializeComponent();
        }

        #endregion

        #region IBootstrapperPage Members

        public string PageName
        {
            get
            {
                return "ArchitectureSelectionPage";
            }
        }

        public System.Windows.FrameworkElement Page
        {
            get
            {
                return this;
            }
        }

        public void Initialize(MainWindowViewModel mainViewModel)
        {
            // Built from the main window's view model on each Initialize call, replacing any
            // earlier model.
            _model = new ArchitectureSelectionPageViewModel(mainViewModel);
            DataContext = _model;
        }

        #endregion

        #region Controls

        public bool OnSilentInstall()
        {
            return _model.OnSilentMode();
        }

        public bool OnPassiveInstall()
        {
            return _model.OnPassiveMode();
        }

        #endregion

        #region Utility
        public bool OnBeforeShowPage()
        {
            return true;
        }
        #endregion

        #region Fields
        private ArchitectureSelectionPageViewModel _model;
        #endregion
    }
}

/*
 * WPF page exported through MEF as an IBootstrapperPage under a fixed page name, returning itself
 * as the displayed element. Initialize builds the ASF selection view model from the main window's
 * model and sets it as the data context. The silent and passive install hooks forward to that
 * model, so they depend on Initialize having run. Hyperlinks in the page are opened through the
 * handler below.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

using Xeam.VisualInstaller;

namespace Visual_Installer1.Ui.IntegratedPages
{
    [System.ComponentModel.Composition.Export(typeof(IBootstrapperPage))]
    public partial class ASFSelectionPage : UserControl, IBootstrapperPage
    {
        #region Construction

        public ASFSelectionPage()
        {
            InitializeComponent();
        }

        #endregion

        #region IBootstrapperPage Members

        public string PageName
        {
            get
            {
                return "ASFSelectionPage";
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
            _model = new ASFSelectionPageViewModel(mainViewModel);

            this.DataContext = _model;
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

        #region Event Handlers

        /// <summary>
        /// Starts a process for the link's absolute URI and marks the event handled, which stops
        /// any further routing of the navigation request.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        #endregion

        #region Fields
        private ASFSelectionPageViewModel _model;
        #endregion
    }
}

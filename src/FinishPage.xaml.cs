/*
 * Backs the success page, exported to the host through MEF as an IBootstrapperPage named "Finish".
 * Initialize creates a FinishCustomPageViewModel, which sends the timing report while it is
 * constructed, and sets it as the data context. The silent and passive handlers delegate to that
 * model, so Initialize must come first.
 */
using as_bootstrapper.Ui.IntegratedPages;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui
{
    [Export(typeof(IBootstrapperPage))]
	public partial class FinishPage : UserControl, IBootstrapperPage
	{
        private FinishCustomPageViewModel _model;

		public FinishPage()
		{
			this.InitializeComponent();
		}

        public string PageName
        {
            get { return "Finish"; }
        }

        public FrameworkElement Page
        {
            get { return this; }
        }

        public void Initialize(MainWindowViewModel mainViewModel)
        {
            _model = new FinishCustomPageViewModel(mainViewModel);
            DataContext = _model;
        }

        public bool OnSilentInstall()
        {
            return _model.OnSilentMode();
        }

        public bool OnPassiveInstall()
        {
            return _model.OnPassiveMode();
        }

        public bool OnBeforeShowPage()
        {
            // The page never vetoes being shown.
            return true;
        }
    }
}

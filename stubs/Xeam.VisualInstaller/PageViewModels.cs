// Stands in for the installer framework (Xeam.VisualInstaller): the view models of its own pages.
using System.Windows;

namespace Xeam.VisualInstaller
{
    /// <summary>
    /// The framework's own pages go on by themselves in silent and passive mode.
    /// </summary>
    public abstract class FrameworkPageViewModel : PageViewModelBase
    {
        protected FrameworkPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }

        public override bool OnPassiveMode()
        {
            return true;
        }

        public override bool OnSilentMode()
        {
            return true;
        }
    }

    public class InstallWelcomePageViewModel : FrameworkPageViewModel
    {
        public InstallWelcomePageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }

        public Visibility PathValidationErrorVisibility
        {
            get { return GetValue(() => PathValidationErrorVisibility); }
            set { SetValue(() => PathValidationErrorVisibility, value); }
        }
    }

    public class LayoutWelcomePageViewModel : FrameworkPageViewModel
    {
        public LayoutWelcomePageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }
    }

    public class PathSelectionPageViewModel : FrameworkPageViewModel
    {
        public PathSelectionPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }
    }

    public class ProgressPageViewModel : FrameworkPageViewModel
    {
        public ProgressPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }
    }

    public class FinishPageViewModel : FrameworkPageViewModel
    {
        public FinishPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }

        public Visibility StartApplicationVisibility
        {
            get { return GetValue(() => StartApplicationVisibility); }
            set { SetValue(() => StartApplicationVisibility, value); }
        }
    }

    /// <summary>
    /// Shows the final result's error message.
    /// </summary>
    public class FinishErrorPageViewModel : FrameworkPageViewModel
    {
        public FinishErrorPageViewModel() : base(null)
        {
        }

        public FinishErrorPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
            ErrorMessage = mainViewModel.StatusInfo.FinalResult.ErrorMessage;
        }

        public string ErrorMessage
        {
            get { return GetValue(() => ErrorMessage); }
            set { SetValue(() => ErrorMessage, value); }
        }
    }
}

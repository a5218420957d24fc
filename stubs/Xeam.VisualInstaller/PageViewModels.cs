// Stands in for the installer framework (Xeam.VisualInstaller): the view models of its own pages.
using System.Windows;

namespace Xeam.VisualInstaller
{
    public class InstallWelcomePageViewModel : PageViewModelBase
    {
        public InstallWelcomePageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }

        public Visibility PathValidationErrorVisibility
        {
            get { return GetValue(() => PathValidationErrorVisibility); }
            set { SetValue(() => PathValidationErrorVisibility, value); }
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

    public class LayoutWelcomePageViewModel : PageViewModelBase
    {
        public LayoutWelcomePageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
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

    public class PathSelectionPageViewModel : PageViewModelBase
    {
        public PathSelectionPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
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

    public class ProgressPageViewModel : PageViewModelBase
    {
        public ProgressPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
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

    public class FinishPageViewModel : PageViewModelBase
    {
        public FinishPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
        }

        public Visibility StartApplicationVisibility
        {
            get { return GetValue(() => StartApplicationVisibility); }
            set { SetValue(() => StartApplicationVisibility, value); }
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

    /// <summary>
    /// Shows the final result's error message.
    /// </summary>
    public class FinishErrorPageViewModel : PageViewModelBase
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

        public override bool OnPassiveMode()
        {
            return true;
        }

        public override bool OnSilentMode()
        {
            return true;
        }
    }
}

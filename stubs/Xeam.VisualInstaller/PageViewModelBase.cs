// Stands in for the installer framework (Xeam.VisualInstaller): the base of its page view models.
using System.Windows.Input;
using Xeam.Base.MVVM;

namespace Xeam.VisualInstaller
{
    /// <summary>
    /// Gives a page the navigation commands and access to the bundle variables.
    /// </summary>
    public abstract class PageViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Burn's exit code when the user cancels (ERROR_INSTALL_USEREXIT).
        /// </summary>
        private const int UserExitCode = 1602;

        protected PageViewModelBase(MainWindowViewModel mainWindowViewModel)
        {
            MainWindowViewModel = mainWindowViewModel;
        }

        public MainWindowViewModel MainWindowViewModel { get; private set; }

        public ICommand NextCommand
        {
            get { return new RelayCommand(param => MainWindowViewModel.PageStateMachine.MoveNext()); }
        }

        public ICommand PreviousCommand
        {
            get { return new RelayCommand(param => MainWindowViewModel.PageStateMachine.MovePrevious()); }
        }

        public ICommand CancelCommand
        {
            get { return new RelayCommand(param => MainWindowViewModel.Bootstrapper.Engine.Quit(UserExitCode)); }
        }

        public string NextButtonText
        {
            get { return LocalizationReader.GetString("Button_Next"); }
        }

        /// <summary>
        /// The string value of the bundle variable, or "" when the bundle has none.
        /// </summary>
        protected string ReadVariableFromBundle(string name)
        {
            var variables = MainWindowViewModel.Bootstrapper.Engine.StringVariables;
            return variables.Contains(name) ? variables[name] : string.Empty;
        }

        protected void WriteVariableToBundle(string name, string value, bool formatted)
        {
            MainWindowViewModel.Bootstrapper.Engine.StringVariables[name] = value;
        }

        public abstract bool OnPassiveMode();

        public abstract bool OnSilentMode();
    }
}

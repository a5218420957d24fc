// Stands in for the installer framework (Xeam.VisualInstaller): its command for view-model actions.
using System;
using System.Windows.Input;

namespace Xeam.Base.MVVM
{
    /// <summary>
    /// A command that can always run and runs the given action with the command parameter.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

// Stands in for the installer framework (Xeam.VisualInstaller): the base of its system checks.
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Xeam.VisualInstaller.SystemValidation
{
    public abstract class SystemValidationBase : ISystemValidationItem
    {
        public event Action<ValidationState> Completed;
        public event Action<HelpActionResult, string> HelpActionCompleted;
        public event Action<int> ProgressChanged;

        public MainWindowViewModel Model { get; set; }

        public Engine Engine
        {
            get { return Model.Bootstrapper.Engine; }
        }

        public string Text { get; set; }

        public string Detail { get; set; }

        public ValidationState State { get; private set; }

        public abstract string ValidationItemNodeName { get; }

        public abstract string HelpActionButtonText { get; set; }

        public abstract string HelpActionExecuteText { get; set; }

        public abstract bool ShowHelpActionButton { get; set; }

        public abstract bool ShowProgressOnHelpAction { get; set; }

        public abstract bool ShowProgressRingOnHelpAction { get; set; }

        public abstract void Initialize();

        public abstract void Execute();

        public abstract void ExecuteHelpAction();

        protected void RaiseCompleted(ValidationState state)
        {
            State = state;
            var handler = Completed;
            if (handler != null)
            {
                handler(state);
            }
        }

        protected void RaiseHelpActionCompleted(HelpActionResult result, string message)
        {
            var handler = HelpActionCompleted;
            if (handler != null)
            {
                handler(result, message);
            }
        }

        protected void RaiseProgressChanged(int progress)
        {
            var handler = ProgressChanged;
            if (handler != null)
            {
                handler(progress);
            }
        }
    }
}

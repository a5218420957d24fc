// Stands in for the installer framework (Xeam.VisualInstaller): the contract of its system checks.
namespace Xeam.VisualInstaller.SystemValidation
{
    /// <summary>
    /// A check that the framework composes through MEF: it sets Model, calls Initialize and then
    /// Execute, and shows Text, State and Detail.
    /// </summary>
    public interface ISystemValidationItem
    {
        MainWindowViewModel Model { get; set; }

        string Text { get; }

        string Detail { get; }

        ValidationState State { get; }

        string ValidationItemNodeName { get; }

        void Initialize();

        void Execute();

        void ExecuteHelpAction();
    }

    public enum ValidationState
    {
        Uninitialized,
        Ok,
        Warning,
        Error,
        Indeterminate,
        CompletedSuccessfull
    }

    public enum HelpActionResult
    {
        NoProblem,
        Executed
    }
}

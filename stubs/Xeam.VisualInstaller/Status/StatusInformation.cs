// Stands in for the installer framework (Xeam.VisualInstaller): what it records of an install.
using System;

namespace Xeam.VisualInstaller.Status
{
    public class StatusInformation
    {
        public StatusInformation()
        {
            FinalResult = new StatusResult();
        }

        public DateTime ApplyStarted { get; set; }

        public DateTime ApplyFinished { get; set; }

        public StatusResult FinalResult { get; set; }

        public string LogfileName { get; set; }
    }

    public class StatusResult
    {
        public StatusResult()
        {
            ErrorMessage = string.Empty;
        }

        public InstallationResult Result { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }

    public enum InstallationResult
    {
        Success,
        SuccessRestartRequired,
        Canceled,
        Warning,
        WarningRestartRequired,
        Error
    }
}

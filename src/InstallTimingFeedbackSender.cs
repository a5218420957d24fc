/*
 * Reports an installation's outcome and duration as one HTTP GET whose query string carries the
 * elapsed seconds, the result name, the Windows MachineGuid, OS details, the error code and
 * message, the configuration and the component selection. The constructor captures the time and
 * result. The base class's Run later calls SendFeedback on a worker thread, which hands them to
 * Send. BundleVersion, BundleConfig and InstallationState are read only when Send builds the
 * request, so they must be set before Run.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Xeam.VisualInstaller.Status;

namespace as_bootstrapper.Ui {
    public class InstallTimingFeedbackSender : SendFeedbackSenderBase {

        private const string feedbackUrl = "http://installer-metrics.example/v2.0/installer-send-metrics-time";

        private readonly TimeSpan timeSpan;
        private readonly StatusResult statusResult;

        public string BundleVersion { get; set; }
        public string BundleConfig { get; set; }

        public InstallerState InstallationState { get; set; }

        /// <summary>
        /// Both string properties start empty rather than null because Send passes BundleConfig
        /// through Uri.EscapeDataString, which rejects null.
        /// </summary>
        public InstallTimingFeedbackSender(TimeSpan time, StatusResult result) {
            this.timeSpan = time;
            this.statusResult = result;
            this.BundleVersion = String.Empty;
            this.BundleConfig = String.Empty;
            this.InstallationState = new InstallerState();
        }

        /// <summary>
        /// Only Sequence is escaped, and the four selection flags go in with their default string
        /// form. The result has no leading ampersand, so Send appends it after its own "&amp;".
        /// </summary>
        public static string InstallerStateToString(InstallerState installerState) {
            return string.Format("sequence={0}&avr={1}&avr32={2}&sam={3}&asf={4}",
                                 Uri.EscapeDataString(installerState.Sequence),
                                 installerState.AVRSelected, installerState.AVR32Selected, installerState.SAMSelected,
                                 installerState.ASFSelected);
        }

        /// <summary>
        /// Returns string.Empty if any registry access throws, for example when the key cannot be
        /// opened. Returns null if both lookups find no MachineGuid value.
        /// </summary>
        private string GetMachineId() {
            string machineId = string.Empty;
            try {
                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography\\")) {
                    machineId = (string)rk.GetValue("MachineGuid");
                }
                // A 32-bit process reads a redirected view of HKLM\SOFTWARE that may lack
                // MachineGuid, so the lookup is repeated in the 64-bit registry view.
                if (machineId == null) {
                    using (Microsoft.Win32.RegistryKey localKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
                    using (Microsoft.Win32.RegistryKey rk = localKey.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography\\")) {
                        machineId = (string)rk.GetValue("MachineGuid");
                    }
                }
            } catch (Exception) {
            }
            return machineId;
        }

        public void Send(TimeSpan time, StatusResult result) {
            // Placeholders are numbered by argument position, not by their order in the URL, so os
            // and os_arch use {8} and {9}. The duration uses the invariant culture, so 90.5
            // seconds becomes "90.5" on every locale rather than "90,5".
            string url = string.Format("{0}/?apply={1}&result={2}&id={3}&os={8}&os_arch={9}&error={4}&configuration={5}&text={6}&{7}",
                feedbackUrl,
                Uri.EscapeDataString(time.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                Uri.EscapeDataString(this.MakeString(result)),
                Uri.EscapeDataString(this.GetMachineId()),
                Uri.EscapeDataString(result.ErrorCode.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                Uri.EscapeDataString(this.BundleConfig),
                Uri.EscapeDataString(result.ErrorMessage),
                InstallerStateToString(InstallationState),
                Uri.EscapeDataString(Environment.OSVersion.ToString()),
                Uri.EscapeDataString(System.Environment.Is64BitOperatingSystem ? "x64" : "x86"));

            using (HttpWebClient client = new HttpWebClient()) {
                // Only the request itself is guarded: any exception from it leaves Success false
                // instead of propagating to the worker.
                try {
                    client.Headers["User-Agent"] = string.Format("TeltarexStudio/{0}", this.BundleVersion);
                    client.DownloadString(url);
                    Success = true;
                } catch (Exception) {
                    Success = false;
                }
            }
        }

        /// <summary>
        /// Maps each listed InstallationResult to its name for the result parameter, and any other
        /// value to "Unknown".
        /// </summary>
        private string MakeString(StatusResult result) {
            switch (result.Result) {
                case InstallationResult.Success:
                    return "Success";
                case InstallationResult.SuccessRestartRequired:
                    return "SuccessRestartRequired";
                case InstallationResult.Canceled:
                    return "Canceled";
                case InstallationResult.Warning:
                    return "Warning";
                case InstallationResult.WarningRestartRequired:
                    return "WarningRestartRequired";
                case InstallationResult.Error:
                    return "Error";
                default:
                    return "Unknown";
            }
        }

        protected override void SendFeedback(object sender, DoWorkEventArgs doWorkEventArgs) {
            this.Send(this.timeSpan, this.statusResult);
        }
    }
}

/*
 * View model for the success page, extending the stock finish model. Construction sends an install
 * timing report built from the apply duration, final result, bundle version and configuration,
 * installation mode and four selection variables, the same data the failure page reports.
 * VisualStudio2013ShellText shows an uninstall hint only when the start-application control is
 * visible and a registry probe finds a servicing key under HKLM.
 */
using System;
using System.Linq;
using System.Windows;
using Xeam.VisualInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;

namespace as_bootstrapper.Ui.IntegratedPages
{
    class FinishCustomPageViewModel : FinishPageViewModel
    {
        InstallTimingFeedbackSender timingSender;

        public FinishCustomPageViewModel(MainWindowViewModel mainViewModel)
            : base(mainViewModel)
        {

            // For example, a start at 09:00:00 and a finish at 09:12:00 give twelve minutes.
            TimeSpan duration = mainViewModel.StatusInfo.ApplyFinished - mainViewModel.StatusInfo.ApplyStarted;
            Xeam.VisualInstaller.Status.StatusResult outcome = mainViewModel.StatusInfo.FinalResult;

            timingSender = new InstallTimingFeedbackSender(duration, outcome)
            {
                BundleVersion = mainViewModel.Bootstrapper.Engine.StringVariables["WixBundleVersion"],
                BundleConfig = mainViewModel.Bootstrapper.Engine.StringVariables["BOOTSTRAPPERCONFIGURATION"],
                InstallationState = new InstallerState(mainViewModel.InstallationMode.ToString(), mainViewModel.Bootstrapper.Engine.StringVariables["AVRSELECTED"] == "1",
                    mainViewModel.Bootstrapper.Engine.StringVariables["AVR32SELECTED"] == "1", mainViewModel.Bootstrapper.Engine.StringVariables["SAMSELECTED"] == "1",
                        mainViewModel.Bootstrapper.Engine.StringVariables["ASFSELECTED"] == "1")
            };

            timingSender.Run();
        }

        public string VisualStudio2013ShellText
        {
            get
            {
                // Both conditions must hold; otherwise the bound text is empty.
                if (this.StartApplicationVisibility == Visibility.Visible && IsVisualStudio2013ShellInstalled())
                    return "Info: You can uninstall Microsoft Visual Studio 2013 Shell (Isolated) from Add or Remove programs if it is not shared by any other applications.";
                else
                    return string.Empty;
            }
        }

        private bool IsVisualStudio2013ShellInstalled()
        {
            try
            {
                // The Wow6432Node path is checked first, then the native path. The first key found
                // returns true.
                string[] regLocations = new string[] {"SOFTWARE\\Wow6432Node\\Microsoft\\DevDiv\\vs\\Servicing\\12.0\\isoshell\\1033", @"SOFTWARE\Microsoft\DevDiv\vs\Servicing\12.0\isoshell\1033"}; 
                foreach (string location in regLocations)
                {
                    // OpenSubKey returns null when the key is absent, and the using block disposes
                    // the key once it has been checked.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(location))
                    {
                        if (key != null)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
                // Any registry exception, such as denied access, counts as not installed.
                return false;
            }

            return false;
        }
    }
}

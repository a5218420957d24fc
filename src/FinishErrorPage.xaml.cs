/*
 * Backs the installer's failure page. When the host calls Initialize, the page builds a view model
 * that picks a troubleshooting link by matching the error message against a fixed list of known
 * installer errors, and binds that model as the data context. Initialize also sends a timing
 * report built from the apply duration, the final result and selection variables read from the
 * bundle engine. The two hyperlink handlers open the log file's folder in Explorer or launch the
 * clicked URI through the shell. Initialize must run before OnSilentInstall or OnPassiveInstall,
 * because both delegate to the model it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui
{
    [Export(typeof(IBootstrapperPage))]
    public partial class FinishErrorPage : UserControl, IBootstrapperPage
    {
        /// <summary>
        /// Created in Initialize and null until then, so the silent and passive handlers would
        /// dereference null if called earlier.
        /// </summary>
        private CustomFinishErrorPageViewModel _model;
        /// <summary>
        /// Held in a field, so the sender stays reachable for the page's lifetime after Initialize
        /// returns.
        /// </summary>
        InstallTimingFeedbackSender timingSender;

        public FinishErrorPage()
        {
            InitializeComponent();
        }

        public string PageName
        {
            get { return "FinishError"; }
        }

        public FrameworkElement Page
        {
            get { return this; }
        }

        public void Initialize(MainWindowViewModel mainViewModel)
        {
            _model = new CustomFinishErrorPageViewModel(mainViewModel);
            DataContext = _model;
            
            // The span between apply start and finish. For example, 10:00:00 to 10:04:30 gives 4
            // minutes 30 seconds.
            TimeSpan duration = mainViewModel.StatusInfo.ApplyFinished - mainViewModel.StatusInfo.ApplyStarted;
            Xeam.VisualInstaller.Status.StatusResult outcome = mainViewModel.StatusInfo.FinalResult;

            // Each selection flag is true only when its engine variable is exactly "1", and any
            // other value gives false. The installation mode's ToString name becomes the sequence.
            timingSender = new InstallTimingFeedbackSender(duration, outcome)
            {
                BundleVersion = mainViewModel.Bootstrapper.Engine.StringVariables["WixBundleVersion"],
                BundleConfig = mainViewModel.Bootstrapper.Engine.StringVariables["BOOTSTRAPPERCONFIGURATION"],
                InstallationState = new InstallerState(mainViewModel.InstallationMode.ToString(), mainViewModel.Bootstrapper.Engine.StringVariables["AVRSELECTED"] == "1",
                    mainViewModel.Bootstrapper.Engine.StringVariables["AVR32SELECTED"] == "1", mainViewModel.Bootstrapper.Engine.StringVariables["SAMSELECTED"] == "1",
                        mainViewModel.Bootstrapper.Engine.StringVariables["ASFSELECTED"] == "1")
            };

            // The object initializer above has filled in every field before Run is called.
            timingSender.Run();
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
            return true;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // GetDirectoryName strips the file name, so the folder containing the log is opened
            // rather than the log itself.
            string path = Path.GetDirectoryName(this._model.MainWindowViewModel.StatusInfo.LogfileName);
            if (Directory.Exists(path))
            {
                // The path is quoted so that a folder with spaces reaches Explorer as one
                // argument.
                Process.Start("explorer.exe", "\"" + path + "\"");
            }
            else
            {
                MessageBox.Show("Unable to open log Folder: " + path, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            // Marks the click handled whether the folder opened or the error box was shown.
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Shell-executes the absolute URI, so the system's default handler for that scheme
            // opens it.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }

    /// <summary>
    /// Extends the stock failure view model with a troubleshooting label and link chosen from known
    /// error texts.
    /// </summary>
    public class CustomFinishErrorPageViewModel : FinishErrorPageViewModel
    {
        public List<InstallerError> InstallerErrors { get; private set; }
        public Uri TroubleShootUrl { get; private set; }
        public string TroubleShootError { get; private set; }

        /// <summary>
        /// This form sets only the generic link and label; InstallerErrors stays null and no
        /// matching runs.
        /// </summary>
        public CustomFinishErrorPageViewModel()
        {
            TroubleShootUrl = new Uri("http://support.vendor.example/support/pkb_Home?q=Install&l=en_US&c=Development_Tools%3ASoftware%2CTopic%3Astudio");
            TroubleShootError = "Installer Errors...";
        }

        public CustomFinishErrorPageViewModel(MainWindowViewModel mainWindowModel)
            : base(mainWindowModel)
        {
            // Defaults that remain when no known error fragment matches.
            TroubleShootUrl = new Uri("http://support.vendor.example/support/pkb_Home?q=Install&l=en_US&c=Development_Tools%3ASoftware%2CTopic%3Astudio");
            TroubleShootError = "Installer Errors...";
            InstallerErrors = PopulateInstallerErrorDetails();
            // Must come after the previous line, because matching iterates InstallerErrors.
            SetTroubleShootBasedOnErrorContext();
        }

        /// <summary>
        /// Each entry pairs a message fragment with its article link. List order decides
        /// precedence, since matching stops at the first hit.
        /// </summary>
        private List<InstallerError> PopulateInstallerErrorDetails()
        {
            return new List<InstallerError>()
            {
                new InstallerError("There is a problem with this Windows Installer package", new Uri("http://support.vendor.example/support/articles/en_US/FAQ/Fix-Studio-installation-error-There-is-a-problem-with-this-Windows-Installer-package")),
                new InstallerError("The older version of", new Uri("http://support.vendor.example/support/articles/en_US/FAQ/Fix-Studio-installation-error-The-older-version-of-Product-Name-cannot-be-removed")),
                new InstallerError("The specified account already exists", new Uri("http://support.vendor.example/support/articles/en_US/FAQ/Studio-intallation-error-specified-account-exists")),
            };
        }

        private void SetTroubleShootBasedOnErrorContext()
        {
            foreach (InstallerError error in InstallerErrors)
            {
                // Case-sensitive substring test against the base class's ErrorMessage. For
                // example, a message containing "The specified account already exists" selects the
                // third entry and sets the label to that text plus "...".
                if (this.ErrorMessage.Contains(error.InstallError))
                {
                    TroubleShootError = error.InstallError + "...";
                    TroubleShootUrl = error.KBUrl;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Pairs a fragment of installer error text with the article link that covers it.
    /// </summary>
    public class InstallerError
    {
        public string InstallError { get; private set; }
        public Uri KBUrl { get; private set; }

        public InstallerError(string installError, Uri kbUrl)
        {
            InstallError = installError;
            KBUrl = kbUrl;
        }
    }
}

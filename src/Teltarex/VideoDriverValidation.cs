/*
 * Checks the video drivers on the machine as one exported system-validation item. Execute queries
 * WMI's Win32_VideoController through GetVideoControllers, which turns each result into a
 * VideoController with CreateVideoController and skips any that cannot be built. It then filters
 * Intel adapters with GetControllersByVendor and compares each one's driver version with a fixed
 * minimum. The outcome is written to Detail and reported through RaiseCompleted. No path reports a
 * failed state. Missing controllers, old Intel drivers and exceptions all end as Indeterminate.
 * The help action is hidden and does nothing useful.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Management;
using System.Text;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xeam.Base;
using Xeam.VisualInstaller.SystemValidation;

namespace as_bootstrapper.Ui.Teltarex
{
    [Export(typeof(ISystemValidationItem))]
    public class VideoDriverValidation : SystemValidationBase
    {
        /// <summary>
        /// System.Version comparison treats missing parts as lower, so 10.18.10.4358 is above this
        /// minimum and 9.17.10.2867 is below it.
        /// </summary>
        readonly Version MinimumIntelVersion = new Version(10, 18);

        #region Private properties
        IList<VideoController> IntelControllers { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Every path ends in exactly one RaiseCompleted call. Early exits and the catch set Detail
        /// first.
        /// </summary>
        public override void Execute()
        {
            try
            {
                var controllers = GetVideoControllers();
                Engine.Log(LogLevel.Standard, String.Format("[{1}] Found {0} Video Controllers", controllers.Count, ValidationItemNodeName));

                // Finding no controllers is treated as unknown rather than as a failure.
                if  (controllers.Count == 0)
                {
                    Engine.Log(LogLevel.Error, String.Format("[{0}] No video controllers found", ValidationItemNodeName));
                    Detail = "Unable to detect any video controllers";
                    RaiseCompleted(ValidationState.Indeterminate);
                    return;
                }

                // Only Intel adapters are checked. Other vendors never affect the result.
                IntelControllers = GetControllersByVendor ("Intel", controllers);
                Engine.Log(LogLevel.Standard, String.Format("[{1}] Found {0} Intel controllers", IntelControllers.Count, ValidationItemNodeName));

                IList<VideoController> brokenIntelControllers = new List<VideoController>();
                foreach (var controller in IntelControllers)
                {
                    Engine.Log(LogLevel.Standard, String.Format("[{1}] Checking {0}", controller, ValidationItemNodeName));

                    if (controller.Version < MinimumIntelVersion)
                    {
                        brokenIntelControllers.Add(controller);

                        Engine.Log(LogLevel.Error, String.Format("[{2}] Found {0} with too low version ( < {1})", controller, MinimumIntelVersion, ValidationItemNodeName));
                    }
                    else
                    {
                        Engine.Log(LogLevel.Standard, String.Format("[{2}] Found {0} with good version ( >= {1})", controller, MinimumIntelVersion, ValidationItemNodeName));
                    }
                }

                StringBuilder builder = new StringBuilder();

                // On success the detail lists every controller found, not only the Intel ones.
                if (brokenIntelControllers.Count == 0)
                {
                    foreach (var controller in controllers)
                    {
                        builder.AppendLine(String.Format("Found '{0}' with driver version {1}. No known issues.", controller.Name, controller.Version));
                    }

                    Detail = builder.ToString();
                    
                    RaiseCompleted(ValidationState.CompletedSuccessfull);
                }
                else
                {
                    // When any Intel driver is too old, only those controllers are listed, and the
                    // state is Indeterminate rather than a failure.
                    foreach (var controller in brokenIntelControllers)
                    {
                        builder.AppendLine(String.Format("Found '{0}' with driver version {1} which might cause issues, please consider upgrading the driver.", controller.Name, controller.Version));
                    }

                    Detail = builder.ToString();

                    RaiseCompleted(ValidationState.Indeterminate);
                }
            }
            catch (Exception ex)
            {
                // Any unexpected error also ends as Indeterminate, so a broken check never blocks
                // the installer.
                Engine.Log(LogLevel.Standard, String.Format("[{1}] Failed to validate VideoController: {0}", ex, ValidationItemNodeName));
                Detail = "Failed to validate";
                RaiseCompleted(ValidationState.Indeterminate);
            }
        }
        /// <summary>
        /// Returns an empty list if the WMI searcher cannot be created. An object that fails in
        /// CreateVideoController is logged and left out, so one bad entry does not drop the rest.
        /// </summary>
        private IList<VideoController> GetVideoControllers ()
        {
            List<VideoController> controllers = new List<VideoController>();

            ManagementObjectSearcher searcher = null;
            try
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
            }
            catch (Exception ex)
            {
                Engine.Log(LogLevel.Error, String.Format("[{0}] Failed to create WMI searcher: {1}", ValidationItemNodeName, ex));
                return controllers;
            }
            
            // The stacked using statements dispose both the searcher and the result collection
            // after the loop.
            using (searcher)
            using (ManagementObjectCollection results = searcher.Get())
            foreach (ManagementBaseObject o in results)
            {
                Engine.Log(LogLevel.Standard, String.Format("[{1}] Found {0} in Win32_VideoController", o, ValidationItemNodeName));

                try
                {
                    var controller = CreateVideoController(o);
                    controllers.Add(controller);
                    Engine.Log(LogLevel.Standard, String.Format("[{1}] Created VideoController: {0}", controller, ValidationItemNodeName));
                }
                catch (Exception ex)
                {
                    Engine.Log(LogLevel.Standard, String.Format("[{2}] Failed to create VideoController for {0}: {1}", o, ex, ValidationItemNodeName));
                }
            }

            return controllers;
        }

        private static IList<VideoController> GetControllersByVendor(string vendor, IList<VideoController> controllers)
        {
            List<VideoController> vendorControllers = new List<VideoController>();
            foreach (var controller in controllers)
            {
                // Case-insensitive substring match, so "Intel Corporation" matches "Intel".
                // Manufacturer is never null here because CreateVideoController replaces a missing
                // value with an empty string.
                if (controller.Manufacturer.ToLowerInvariant().Contains(vendor.ToLowerInvariant()))
                    vendorControllers.Add(controller);
            }

            return vendorControllers;
        }

        /// <summary>
        /// Name and DriverVersion are required and throw when absent or empty. The other properties
        /// fall back to empty strings. All throws are caught by the caller.
        /// </summary>
        private static VideoController CreateVideoController(ManagementBaseObject mo)
        {
            string name = mo.Properties["Name"].Value as string;
            string driver = mo.Properties["DriverVersion"].Value as string;
            string driverDate = mo.Properties["DriverDate"].Value as string;
            string description = mo.Properties["Description"].Value as string;
            string manufacturer = mo.Properties["AdapterCompatibility"].Value as string;

            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("'Name' not found in properties", "Name");
            if (String.IsNullOrEmpty(driver))
                throw new ArgumentException("'DriverVersion' not found in properties", "DriverVersion");
            if (String.IsNullOrEmpty(driverDate))
                driverDate = string.Empty;
            if (String.IsNullOrEmpty(description))
                description = string.Empty;
            if (String.IsNullOrEmpty(manufacturer))
                manufacturer = string.Empty;

            Version driverVersion;
            // Version.TryParse needs two to four numeric dot-separated parts, so "10.18.10.4358"
            // parses but any non-numeric part makes this throw.
            if (!Version.TryParse (driver, out driverVersion))
                throw new Exception (String.Format("Could not convert {0} to a Version", driver));

            return new VideoController()
                       {
                           Name = name,
                           Version = driverVersion,
                           Date = driverDate,
                           Description = description,
                           Manufacturer = manufacturer
                       };
        }

        /// <summary>
        /// Reports the help action as executed at once without doing any work.
        /// </summary>
        public override void ExecuteHelpAction()
        {
            RaiseHelpActionCompleted(HelpActionResult.Executed, "No problem");
        }

        /// <summary>
        /// The setter discards assigned values, so the text is fixed.
        /// </summary>
        public override string HelpActionButtonText
        {
            get
            {
                return "HelpActionButtonText";
            }
            set
            {
            }
        }

        public override string HelpActionExecuteText
        {
            get
            {
                return "HelpActionExecuteTest";
            }
            set
            {
            }
        }

        /// <summary>
        /// Sets the label shown for this item and clears any detail left from a previous run.
        /// </summary>
        public override void Initialize()
        {
            Text = "Video card driver";
            Detail = String.Empty;
        }

        /// <summary>
        /// The help button is always hidden, whatever is assigned.
        /// </summary>
        public override bool ShowHelpActionButton
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override bool ShowProgressOnHelpAction
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override bool ShowProgressRingOnHelpAction
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Used as the bracketed prefix on every log line from this item.
        /// </summary>
        public override string ValidationItemNodeName
        {
            get
            {
                return "VideoDriverValidation";
            }
        }
        #endregion
    }
}

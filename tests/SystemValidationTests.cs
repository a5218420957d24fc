/*
 * Runs the system checks as Program.Compose exports them, picking one by ValidationItemNodeName
 * and giving it a model built from Burn arguments. WMI query results come from text files in a
 * temporary folder named by WMI_STANDIN_DIR: one file per WMI class, instances separated by blank
 * lines, properties as Name=Value lines. xUnit builds a new instance per test, so each test gets
 * its own folder, writes only the classes it needs, and Dispose clears both environment variables
 * and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using as_bootstrapper.Ui.Example;
using Xeam.VisualInstaller.SystemValidation;
using Xunit;

namespace as_bootstrapper.Ui.Tests
{
    /// <summary>
    /// Runs the checks as the host composes them, on WMI instances that each test writes.
    /// </summary>
    public class SystemValidationTests : IDisposable
    {
        /// <summary>
        /// Video controller instances reused below; the tests expect the 10.18 Intel driver to
        /// count as having no known issues.
        /// </summary>
        private const string Intel1018 = "Name=Intel(R) HD Graphics 4600\nAdapterCompatibility=Intel Corporation\nDriverVersion=10.18.10.4276";
        private const string Nvidia = "Name=NVIDIA GeForce GTX 960\nAdapterCompatibility=NVIDIA\nDriverVersion=21.21.13.7570";

        /// <summary>
        /// A fresh GUID per instance keeps one test's WMI files out of another's view.
        /// </summary>
        private readonly string _wmi = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SystemValidationTests()
        {
            Directory.CreateDirectory(_wmi);
            Environment.SetEnvironmentVariable("WMI_STANDIN_DIR", _wmi);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_STANDIN_DIR", null);
            // Cleared because one test sets it, and a leftover value would turn later errors into
            // warnings.
            Environment.SetEnvironmentVariable("AS_BOOTSTRAPPER_ERROR_AS_WARNING", null);
            Directory.Delete(_wmi, true);
        }

        /// <summary>
        /// A class with no file written behaves as one with no instances, as the empty video
        /// controller test relies on.
        /// </summary>
        private void Instances(string className, params string[] instances)
        {
            File.WriteAllText(Path.Combine(_wmi, className + ".txt"), string.Join("\n\n", instances));
        }

        /// <summary>
        /// Single throws unless exactly one exported check has the name. Model is set before
        /// Initialize because the base's Engine property reads Model.Bootstrapper.Engine.
        /// </summary>
        private static ISystemValidationItem Prepare(string nodeName, params string[] burnArgs)
        {
            ISystemValidationItem item = Program.Compose().GetExportedValues<ISystemValidationItem>()
                .Single(i => i.ValidationItemNodeName == nodeName);
            item.Model = new Bundle(burnArgs).Model;
            item.Initialize();
            return item;
        }

        /// <summary>
        /// The assertions read State and Detail as soon as Execute returns.
        /// </summary>
        private static ISystemValidationItem Run(string nodeName, params string[] burnArgs)
        {
            ISystemValidationItem item = Prepare(nodeName, burnArgs);
            item.Execute();
            return item;
        }

        [Fact]
        public void OldIntelDriverGetsAdvice()
        {
            // Only the older Intel driver is flagged, and Detail is expected to name it alone and
            // leave out the NVIDIA card.
            Instances("Win32_VideoController", "Name=Intel(R) HD Graphics\nAdapterCompatibility=Intel Corporation\nDriverVersion=10.17.10.4229", Nvidia);

            ISystemValidationItem check = Run("VideoDriverValidation");

            Assert.Equal(ValidationState.Indeterminate, check.State);
            Assert.Contains("Found 'Intel(R) HD Graphics' with driver version 10.17.10.4229 which might cause issues", check.Detail);
            Assert.DoesNotContain("NVIDIA", check.Detail);
        }

        [Fact]
        public void CurrentIntelDriverListsEveryController()
        {
            Instances("Win32_VideoController", Intel1018, Nvidia);

            ISystemValidationItem check = Run("VideoDriverValidation");

            Assert.Equal("Video card driver", check.Text);
            Assert.Equal(ValidationState.CompletedSuccessfull, check.State);
            Assert.Contains("Found 'Intel(R) HD Graphics 4600' with driver version 10.18.10.4276. No known issues.", check.Detail);
            Assert.Contains("Found 'NVIDIA GeForce GTX 960' with driver version 21.21.13.7570. No known issues.", check.Detail);
        }

        [Fact]
        public void NoVideoControllerIsIndeterminate()
        {
            // No Win32_VideoController file is written, so no controllers are found.
            ISystemValidationItem check = Run("VideoDriverValidation");

            Assert.Equal(ValidationState.Indeterminate, check.State);
            Assert.Equal("Unable to detect any video controllers", check.Detail);
        }

        [Fact]
        public void ControllerWithoutDriverVersionIsSkipped()
        {
            // The instance without DriverVersion must be left out of Detail and not affect the
            // state.
            Instances("Win32_VideoController", "Name=Remote Display Adapter\nAdapterCompatibility=Intel Corporation", Intel1018);

            ISystemValidationItem check = Run("VideoDriverValidation");

            Assert.Equal(ValidationState.CompletedSuccessfull, check.State);
            Assert.Contains("Intel(R) HD Graphics 4600", check.Detail);
            Assert.DoesNotContain("Remote Display Adapter", check.Detail);
        }

        [Fact]
        public void MissingEssentialUpdateIsAnError()
        {
            // Only KB2919355 is installed, so on Windows 8.1 (VersionNT 6.3) the essential
            // KB2999226 is missing, which makes the state Error; the installed update is not
            // listed.
            Instances("Win32_QuickFixEngineering", "Description=Update\nHotFixID=KB2919355");

            ISystemValidationItem check = Run("WindowsUpdateValidation", "VersionNT=6.3.9600.0");

            Assert.Equal("Windows Update", check.Text);
            Assert.Equal(ValidationState.Error, check.State);
            Assert.Contains("Essential Windows Updates: 1\nKB2999226: https://support.microsoft.com/en-in/kb/2999226\n", check.Detail);
            Assert.Contains("Optional Windows Updates(Data Visualizer Rendering): 1\nKB2978092: https://support.microsoft.com/en-us/help/2978092\n", check.Detail);
            Assert.DoesNotContain("KB2919355", check.Detail);
        }

        [Fact]
        public void ErrorBecomesWarningBySwitchOrEnvironment()
        {
            Instances("Win32_QuickFixEngineering", "Description=Update\nHotFixID=KB2919355");

            // The /SystemValidationErrorAsWarning switch downgrades the error, while /passive
            // alone leaves it an Error.
            Assert.Equal(ValidationState.Warning, Run("WindowsUpdateValidation", "VersionNT=6.3.9600.0", "/SystemValidationErrorAsWarning").State);
            Assert.Equal(ValidationState.Error, Run("WindowsUpdateValidation", "VersionNT=6.3.9600.0", "/passive").State);

            // The environment variable set to "1" downgrades it without any switch.
            Environment.SetEnvironmentVariable("AS_BOOTSTRAPPER_ERROR_AS_WARNING", "1");
            Assert.Equal(ValidationState.Warning, Run("WindowsUpdateValidation", "VersionNT=6.3.9600.0").State);
        }

        [Fact]
        public void AliasStandsForItsUpdate()
        {
            // The list holds KB2975719 rather than KB2978092, and the state must still come out
            // Ok.
            Instances("Win32_QuickFixEngineering", "HotFixID=KB2919355", "HotFixID=KB2999226", "HotFixID=KB2975719");

            ISystemValidationItem check = Run("WindowsUpdateValidation", "VersionNT=6.3.9600.0");

            Assert.Equal(ValidationState.Ok, check.State);
            Assert.StartsWith("Essential Windows Updates available:", check.Detail);
        }

        [Fact]
        public void WindowsTenNeedsNoUpdate()
        {
            // On Windows 10 no update is required, so no WMI file is written and the state is Ok.
            ISystemValidationItem check = Run("WindowsUpdateValidation", "VersionNT=10.0.19045.0");

            Assert.Equal(ValidationState.Ok, check.State);
            Assert.Equal("All required Windows updates available", check.Detail);
        }

        [Fact]
        public void FailedUpdateCheckCompletesOnceAndStopsItsProgress()
        {
            // Prepared without Burn arguments or a WMI file; the handlers are attached before
            // Execute so that no event is missed.
            SystemValidationBase check = (SystemValidationBase)Prepare("WindowsUpdateValidation");
            List<ValidationState> completions = new List<ValidationState>();
            int progressEvents = 0;
            check.Completed += completions.Add;
            // Interlocked is used because progress may be raised on another thread than the
            // test's.
            check.ProgressChanged += progress => Interlocked.Increment(ref progressEvents);

            check.Execute();
            // Counts progress events after 1.5 s, waits another 1.5 s, and requires the count to
            // be unchanged, showing that progress reporting stopped.
            Thread.Sleep(1500);
            int afterStop = progressEvents;
            Thread.Sleep(1500);

            // Assert.Single fails on zero or on repeated completions and returns the single state,
            // which must be Warning.
            Assert.Equal(ValidationState.Warning, Assert.Single(completions));
            Assert.StartsWith("Unable to check whether Windows is up to date.", check.Detail);
            Assert.Equal(afterStop, progressEvents);
        }
    }
}

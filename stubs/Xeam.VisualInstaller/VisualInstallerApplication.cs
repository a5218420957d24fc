// Stands in for the installer framework (Xeam.VisualInstaller): its bootstrapper application.
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Xeam.VisualInstaller
{
    /// <summary>
    /// The bootstrapper application that Burn hosts. Burn hands it the Engine and the Command.
    /// </summary>
    public class VisualInstallerApplication : BootstrapperApplication
    {
        /// <summary>
        /// Here the framework shows its window; a host without WPF never gets this far.
        /// </summary>
        protected override void Run()
        {
            throw new NotImplementedException();
        }
    }
}

// Stands in for the installer framework (Xeam.VisualInstaller): its logger.
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Xeam.Base
{
    /// <summary>
    /// Writes messages to the Burn log at the standard level.
    /// </summary>
    public class Logger
    {
        private readonly Engine _engine;

        public Logger(Engine engine)
        {
            _engine = engine;
        }

        public void Log(string message)
        {
            _engine.Log(LogLevel.Standard, message);
        }
    }
}

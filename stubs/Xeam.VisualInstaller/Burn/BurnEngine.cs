// Stands in for Burn, WiX's bootstrapper engine: it keeps the bundle variables, logs, records the
// planned action and hands WiX's real Engine and Command to a bootstrapper application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Xeam.VisualInstaller.Burn
{
    public class BurnEngine : IBootstrapperEngine
    {
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);
        private const int E_INVALIDARG = unchecked((int)0x80070057);

        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
        private readonly LaunchAction _action = LaunchAction.Install;
        private readonly string _commandLine;

        /// <summary>
        /// Reads Burn's command line: NAME=VALUE sets a variable, /layout asks for a layout and
        /// the other arguments form the bootstrapper application's command line.
        /// </summary>
        public BurnEngine(params string[] args)
        {
            List<string> commandLine = new List<string>();
            // Burn also accepts -layout, and sets the action for /uninstall, /repair and /modify
            // and the display for /quiet and /passive; this stub matches only /layout, ignoring
            // case, and passes every other switch through to the command line.
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                if (equals > 0 && !arg.StartsWith("/") && !arg.StartsWith("-"))
                {
                    _variables[arg.Substring(0, equals)] = arg.Substring(equals + 1);
                }
                else if (arg.Equals("/layout", StringComparison.OrdinalIgnoreCase))
                {
                    _action = LaunchAction.Layout;
                }
                else
                {
                    commandLine.Add(arg);
                }
            }
            _commandLine = commandLine.Count > 0 ? string.Join(" ", commandLine) : null;
        }

        /// <summary>
        /// The action last planned, null until something plans one.
        /// </summary>
        public LaunchAction? PlannedAction { get; private set; }

        /// <summary>
        /// The exit code passed to Quit, null until something quits.
        /// </summary>
        public int? ExitCode { get; private set; }

        /// <summary>
        /// Hands the application its Engine and Command, as Burn's managed host does.
        /// </summary>
        public void Host(BootstrapperApplication application)
        {
            const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            Engine engine = (Engine)Activator.CreateInstance(typeof(Engine), Internal, null, new object[] { this }, null);
            object command = new Command();
            typeof(Command).GetField("action", Internal).SetValue(command, _action);
            typeof(Command).GetField("wzCommandLine", Internal).SetValue(command, _commandLine);
            typeof(BootstrapperApplication).GetProperty("Engine", Internal).GetSetMethod(true).Invoke(application, new object[] { engine });
            typeof(BootstrapperApplication).GetProperty("Command", Internal).GetSetMethod(true).Invoke(application, new object[] { command });
        }

        #region IBootstrapperEngine Members

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            string value;
            if (!_variables.TryGetValue(wzVariable, out value))
            {
                return E_NOTFOUND;
            }
            if (pcchValue <= value.Length)
            {
                pcchValue = value.Length + 1;
                return E_MOREDATA;
            }
            char[] chars = (value + '\0').ToCharArray();
            Marshal.Copy(chars, 0, wzValue, chars.Length);
            pcchValue = value.Length;
            return 0;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            _variables[wzVariable] = Marshal.PtrToStringUni(wzValue);
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            pllValue = 0;
            string value;
            if (!_variables.TryGetValue(wzVariable, out value))
            {
                return E_NOTFOUND;
            }
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out pllValue) ? 0 : E_INVALIDARG;
        }

        /// <summary>
        /// Packs the four parts of a version into 16 bits each, major first, as Burn does.
        /// </summary>
        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            pqwValue = 0;
            string value;
            Version version;
            if (!_variables.TryGetValue(wzVariable, out value))
            {
                return E_NOTFOUND;
            }
            if (!Version.TryParse(value, out version))
            {
                return E_INVALIDARG;
            }
            pqwValue = ((long)version.Major << 48) | ((long)version.Minor << 32)
                | ((long)Math.Max(version.Build, 0) << 16) | (long)Math.Max(version.Revision, 0);
            return 0;
        }

        public void Log(LogLevel level, string wzMessage)
        {
            // Burn writes these messages to the bundle's log file; this stub writes them to
            // standard error.
            Console.Error.WriteLine("{0}: {1}", level, wzMessage);
        }

        public void Plan(LaunchAction action)
        {
            // Burn starts planning here and reports back through the application's plan events;
            // this stub only records the action and raises no event.
            PlannedAction = action;
        }

        public void Quit(int dwExitCode)
        {
            // Burn shuts its engine down and exits with this code; this stub only records it and
            // keeps running.
            ExitCode = dwExitCode;
        }

        /// <summary>
        /// Each member from here to the end throws NotImplementedException, where Burn counts
        /// packages, formats strings, evaluates conditions, detects, elevates and applies.
        /// </summary>
        public void GetPackageCount(out int pcPackages)
        {
            throw new NotImplementedException();
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            throw new NotImplementedException();
        }

        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            throw new NotImplementedException();
        }

        public void EvaluateCondition(string wzCondition, out bool pf)
        {
            throw new NotImplementedException();
        }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult)
        {
            throw new NotImplementedException();
        }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult)
        {
            throw new NotImplementedException();
        }

        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash)
        {
            throw new NotImplementedException();
        }

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
        {
            throw new NotImplementedException();
        }

        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword)
        {
            throw new NotImplementedException();
        }

        public void SetVariableNumeric(string wzVariable, long llValue)
        {
            throw new NotImplementedException();
        }

        public void SetVariableVersion(string wzVariable, long qwValue)
        {
            throw new NotImplementedException();
        }

        public void CloseSplashScreen()
        {
            throw new NotImplementedException();
        }

        public void Detect(IntPtr hwndParent)
        {
            throw new NotImplementedException();
        }

        public int Elevate(IntPtr hwndParent)
        {
            throw new NotImplementedException();
        }

        public void Apply(IntPtr hwndParent)
        {
            throw new NotImplementedException();
        }

        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

// Stands in for the installer framework (Xeam.VisualInstaller): its localized texts.
using System.Collections.Generic;

namespace Xeam.VisualInstaller
{
    /// <summary>
    /// The English texts of the framework's buttons, by key.
    /// </summary>
    public static class LocalizationReader
    {
        private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
        {
            { "Button_Next", "Next" },
            { "Button_Previous", "Previous" },
            { "Button_Cancel", "Cancel" },
            { "Button_Repair", "Repair" },
        };

        public static string GetString(string key)
        {
            return Strings[key];
        }
    }
}

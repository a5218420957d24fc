using System;

namespace as_bootstrapper.Ui.Teltarex
{
    /// <summary>
    /// One video controller as WMI reports it, with its parsed driver version.
    /// </summary>
    public class VideoController
    {
        public string Name { get; set; }
        public Version Version { get; set; }
        public string Date { get; set; }
        public string Description { get; set; }
        public string Manufacturer { get; set; }

        public override string ToString()
        {
            return String.Format("{0} (driver {1})", Name, Version);
        }
    }
}

using System;

namespace as_bootstrapper.Ui.IntegratedPages
{
    /// <summary>
    /// One entry of the important-notes page. Link is null for a note without one.
    /// </summary>
    public class Note
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public bool Show { get; set; }
        public Uri Link { get; set; }
    }
}

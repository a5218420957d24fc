// Stands in for the installer framework (Xeam.VisualInstaller): its page sequences.
using System.Collections.Generic;

namespace Xeam.VisualInstaller.Pages
{
    /// <summary>
    /// A sequence of pages by name and the position of the page shown.
    /// </summary>
    public abstract class PageStateMachine
    {
        protected PageStateMachine(params string[] pageNames)
        {
            PageNames = pageNames;
        }

        public IList<string> PageNames { get; private set; }

        public int Position { get; private set; }

        public void MoveNext()
        {
            if (Position < PageNames.Count - 1)
            {
                Position++;
            }
        }

        public void MovePrevious()
        {
            if (Position > 0)
            {
                Position--;
            }
        }
    }

    public class PageStateMachineInstallUiSequence : PageStateMachine
    {
        public PageStateMachineInstallUiSequence()
            : base("InstallWelcome", "ArchitectureSelectionPage", "ASFSelectionPage", "InstallNotePage", "PathSelection", "Progress", "Finish")
        {
        }
    }

    public class PageStateMachineMaintenanceUiSequence : PageStateMachine
    {
        public PageStateMachineMaintenanceUiSequence()
            : base("ArchitectureSelectionPage", "ASFSelectionPage", "Progress", "Finish")
        {
        }
    }

    public class PageStateMachineLayoutUiSequence : PageStateMachine
    {
        public PageStateMachineLayoutUiSequence()
            : base("LayoutWelcome", "PathSelection", "Progress", "Finish")
        {
        }
    }
}

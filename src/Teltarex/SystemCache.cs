/*
 * Holds one MainWindowViewModel in a static slot so any code can reach it; it stays null until
 * assigned, and the last assignment wins.
 */
using Xeam.VisualInstaller;

namespace as_bootstrapper.Ui.Teltarex
{
    public static class SystemCache
    {
        static private MainWindowViewModel _cachedMainWindowViewModel;

        #region Public properties
        public static MainWindowViewModel CachedMainWindowViewModel
        {
            get { return _cachedMainWindowViewModel; }
            set { _cachedMainWindowViewModel = value; }
        }
        #endregion
    }
}

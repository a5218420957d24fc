/*
 * Code-behind for a notes page, exported through MEF as "InstallNotePage". Initialize binds an
 * InstallNotePageViewModel and the silent and passive handlers delegate to it, so Initialize must
 * run first. Hyperlinks in the page and double-clicks on list items both open a URI through the
 * shell. A double-click does nothing unless the item's data context is a Note with a non-null
 * Link. NullToVisibilityConverter lets the markup hide elements whose bound value is null.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xeam.VisualInstaller;
using Xeam.VisualInstaller.Pages;
using Xeam.VisualInstaller.Status;

namespace as_bootstrapper.Ui.IntegratedPages
{
    [Export(typeof(IBootstrapperPage))]
    public partial class InstallNotePage : UserControl, IBootstrapperPage
    {
        private InstallNotePageViewModel _model;

        public InstallNotePage()
        {
            InitializeComponent();
        }

        public string PageName
        {
            get { return "InstallNotePage"; }
        }

        public FrameworkElement Page
        {
            get { return this; }
        }

        public void Initialize(MainWindowViewModel mainViewModel)
        {
            _model = new InstallNotePageViewModel(mainViewModel);
            DataContext = _model;
        }

        public bool OnSilentInstall()
        {
            return _model.OnSilentMode();
        }

        public bool OnPassiveInstall()
        {
            return _model.OnPassiveMode();
        }

        public bool OnBeforeShowPage()
        {
            return true;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Navigate(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private static void Navigate(string uri)
        {
            // Shell-executes the URI, so the system's default handler for its scheme opens it.
            Process.Start(new ProcessStartInfo(uri));
        }

        private void ListBoxItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem lbi = sender as ListBoxItem;
            // Each guard returns without marking the event handled, so the double-click stays
            // available to other handlers.
            if (lbi == null)
                return;

            var note = lbi.DataContext as Note;
            if (note == null)
                return;

            if (note.Link == null)
                return;

            Navigate(note.Link.AbsoluteUri);

            // Set only after navigation has been started.
            e.Handled = true;
        }
    }

    /// <summary>
    /// A one-way converter: null gives Collapsed, which takes no layout space, and anything else
    /// gives Visible.
    /// </summary>
    public sealed class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is unsupported, so use this converter only in one-way bindings.
            throw new NotSupportedException();
        }
    }
}

using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Xeam.VisualInstaller;
using Xeam.VisualInstaller.Burn;
using Xeam.VisualInstaller.SystemValidation;

namespace as_bootstrapper.Ui.Example
{
    /// <summary>
    /// Does the host's part: Burn from the command line, the framework's application and main
    /// view model, then every system check that as_bootstrapper.Ui.dll exports.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            MainWindowViewModel model = Start(new BurnEngine(args));

            foreach (ISystemValidationItem item in Compose().GetExportedValues<ISystemValidationItem>())
            {
                item.Model = model;
                item.Initialize();
                item.Execute();
                Console.WriteLine("{0}: {1}", item.Text, item.State);
                Console.WriteLine(item.Detail);
                Console.WriteLine();
            }
        }

        /// <summary>
        /// Burn hands the framework's application its engine; the main view model is made over it.
        /// </summary>
        public static MainWindowViewModel Start(BurnEngine burn)
        {
            VisualInstallerApplication application = new VisualInstallerApplication();
            burn.Host(application);
            return new MainWindowViewModel(application);
        }

        /// <summary>
        /// Composes the exports of the types that load: without WPF the pages do not.
        /// </summary>
        public static CompositionContainer Compose()
        {
            Assembly ui = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "as_bootstrapper.Ui.dll"));
            Type[] types;
            try
            {
                types = ui.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return new CompositionContainer(new TypeCatalog(types));
        }
    }
}

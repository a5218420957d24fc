using as_bootstrapper.Ui.Example;
using Xeam.VisualInstaller;
using Xeam.VisualInstaller.Burn;
using Xunit;

// Tests here change process-wide state (environment, default proxy, registry): run them one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace as_bootstrapper.Ui.Tests
{
    /// <summary>
    /// Burn from a command line and the framework's main view model over it, as the host joins them.
    /// </summary>
    internal sealed class Bundle
    {
        public Bundle(params string[] args)
        {
            Burn = new BurnEngine(args);
            Model = Program.Start(Burn);
        }

        public BurnEngine Burn { get; private set; }

        public MainWindowViewModel Model { get; private set; }

        public string this[string name]
        {
            get { return Model.Bootstrapper.Engine.StringVariables[name]; }
        }
    }
}

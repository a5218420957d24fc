// Stands in for the installer framework (Xeam.VisualInstaller): its installation modes.
namespace Xeam.VisualInstaller.Data
{
    public enum InstallationMode
    {
        Install,
        Maintenance,
        Layout
    }
}

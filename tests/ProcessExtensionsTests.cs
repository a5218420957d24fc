/*
 * Starts a "sleep 5" child directly and checks that the ParentProcess extension returns this test
 * process's id.
 */
using System.Diagnostics;
using as_bootstrapper.Ui.Teltarex;
using Xunit;

namespace as_bootstrapper.Ui.Tests
{
    public class ProcessExtensionsTests
    {
        [Fact]
        public void ChildProcessHasThisProcessAsParent()
        {
            using (Process child = Process.Start(new ProcessStartInfo("sleep", "5") { UseShellExecute = false }))
            {
                try
                {
                    Assert.Equal(Process.GetCurrentProcess().Id, child.ParentProcess().Id);
                }
                finally
                {
                    // Killing in finally keeps the child from running on after a failed assertion.
                    child.Kill();
                }
            }
        }
    }
}

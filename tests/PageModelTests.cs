/*
 * Checks page view models against the bundle variables of a Bundle built from Burn command-line
 * arguments. The chip-family and ASF checkboxes write "1" or "0" into variables and set whether
 * Next is enabled. WixBundleInstalled=1 puts the bundle in maintenance, which brings up a repair
 * note and turns ASF's Next into Repair. The install-notes page is expected to offer exactly one
 * note.
 */
using System.Linq;
using as_bootstrapper.Ui.IntegratedPages;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Visual_Installer1.Ui.IntegratedPages;
using Xunit;

namespace as_bootstrapper.Ui.Tests
{
    public class PageModelTests
    {
        [Fact]
        public void ChipFamiliesAreBundleVariablesAndEnableNext()
        {
            Bundle bundle = new Bundle();
            ArchitectureSelectionPageViewModel model = new ArchitectureSelectionPageViewModel(bundle.Model);
            // No family is selected at start, so Next begins disabled.
            Assert.False(model.NextButtonEnabled);

            model.IsAVRSelected = true;
            Assert.Equal("1", bundle["AVRSELECTED"]);
            Assert.True(model.NextButtonEnabled);

            // Next stays enabled while at least one of AVR, AVR32 and SAM is selected, and is
            // disabled only after the last one is cleared.
            model.IsAVR32Selected = true;
            model.IsSAMSelected = true;
            model.IsAVRSelected = false;
            model.IsAVR32Selected = false;
            Assert.True(model.NextButtonEnabled);
            model.IsSAMSelected = false;
            Assert.Equal(new[] { "0", "0", "0" }, new[] { bundle["AVRSELECTED"], bundle["AVR32SELECTED"], bundle["SAMSELECTED"] });
            Assert.False(model.NextButtonEnabled);
        }

        [Fact]
        public void RepairNoteShowsOnlyInMaintenance()
        {
            Assert.Equal(string.Empty, new ArchitectureSelectionPageViewModel(new Bundle().Model).RepairNoteText);
            // WixBundleInstalled=1 marks the product as already installed, which is what shows the
            // note.
            Assert.Equal("Unchecking a component will uninstall it.",
                new ArchitectureSelectionPageViewModel(new Bundle("WixBundleInstalled=1").Model).RepairNoteText);
        }

        [Fact]
        public void AsfSelectionIsABundleVariable()
        {
            // A variable given on the command line preselects the checkbox.
            Bundle bundle = new Bundle("ASFSELECTED=1");
            ASFSelectionPageViewModel model = new ASFSelectionPageViewModel(bundle.Model);
            Assert.True(model.IsASFSelected);

            model.IsASFSelected = false;
            Assert.Equal("0", bundle["ASFSELECTED"]);
            Assert.False(model.IsASFSelected);
        }

        [Fact]
        public void AsfNextRepairsInMaintenance()
        {
            Bundle bundle = new Bundle("WixBundleInstalled=1");
            ASFSelectionPageViewModel model = new ASFSelectionPageViewModel(bundle.Model);
            Assert.Equal("Repair", model.CustomNextButtonText);
            Assert.Equal(string.Empty, new ASFSelectionPageViewModel(new Bundle().Model).RepairNoteText);
            Assert.Equal("Unchecking a component will uninstall it.", model.RepairNoteText);

            // In maintenance the command plans a Repair with Burn and does not advance: the page
            // position stays 0.
            model.CustomNextCommand.Execute(null);
            Assert.Equal(LaunchAction.Repair, bundle.Burn.PlannedAction);
            Assert.Equal(0, bundle.Model.PageStateMachine.Position);
        }

        [Fact]
        public void AsfNextMovesOnInInstall()
        {
            Bundle bundle = new Bundle();
            ASFSelectionPageViewModel model = new ASFSelectionPageViewModel(bundle.Model);
            Assert.Equal("Next", model.CustomNextButtonText);

            // In a first install the command moves one page on and plans nothing, so PlannedAction
            // stays null.
            model.CustomNextCommand.Execute(null);
            Assert.Equal(1, bundle.Model.PageStateMachine.Position);
            Assert.Null(bundle.Burn.PlannedAction);
        }

        [Fact]
        public void ImportantNotesOfferTheDeviceHeaderNote()
        {
            InstallNotePageViewModel model = new InstallNotePageViewModel(new Bundle().Model);

            // Single also asserts that the list holds exactly one note.
            Note note = model.Notes.Single();
            Assert.Equal("Device Header File Versions", note.Title);
            Assert.True(note.Show);
            Assert.Null(note.Link);
            Assert.True(model.NextButtonEnabled);
        }
    }
}

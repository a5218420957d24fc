/*
 * An immutable record of an installation run: the UI sequence name and which of four component
 * groups were selected. All setters are private, so values are fixed at construction.
 */
namespace as_bootstrapper.Ui
{
    public class InstallerState
    {
        public string Sequence { get; private set; }
        public bool AVRSelected { get; private set; }
        public bool AVR32Selected { get; private set; }
        public bool SAMSelected { get; private set; }
        public bool ASFSelected { get; private set; }

        /// <summary>
        /// The empty state: a blank sequence and nothing selected.
        /// </summary>
        public InstallerState()
        {
            this.Sequence = string.Empty;
            this.AVRSelected = false;
            this.AVR32Selected = false;
            this.SAMSelected = false;
            this.ASFSelected = false;
        }

        /// <summary>
        /// The flags map positionally to AVR, AVR32, SAM and ASF. The finish pages build them from
        /// bundle variables with matching names.
        /// </summary>
        public InstallerState(string sequence, bool avr, bool avr32, bool sam, bool asf)
        {
            this.Sequence = sequence;
            this.AVRSelected = avr;
            this.AVR32Selected = avr32;
            this.SAMSelected = sam;
            this.ASFSelected = asf;
        }
    }
}

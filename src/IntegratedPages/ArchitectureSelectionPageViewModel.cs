/*
 * View model for the architecture selection page. Each IsXSelected property reads and writes a
 * bundle engine variable holding "1" or "0", so the choice lives in the bundle rather than in the
 * model. Next is enabled when at least one of AVR, SAM or AVR32 is selected; ASF takes no part in
 * that check. Texts come from fixed strings and the localization reader, and both silent and
 * passive modes return true. RepairNoteText warns that unchecking uninstalls, but only while the
 * main window runs the maintenance page sequence.
 */
using System;
using System.Text;
using Xeam.VisualInstaller;
using System.ComponentModel;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows.Input;
using Xeam.Base.MVVM;

namespace as_bootstrapper.Ui.IntegratedPages
{
	public class ArchitectureSelectionPageViewModel : PageViewModelBase, INotifyPropertyChanged
	{
		public string Title
		{
			get { return GetValue(() => Title); }
			set { SetValue(() => Title, value); }
		}

		public string ButtonCancelText
		{
			get { return GetValue(() => ButtonCancelText); }
			set { SetValue(() => ButtonCancelText, value); }
		}

		public string ButtonPreviousText
		{
			get { return GetValue(() => ButtonPreviousText); }
			set { SetValue(() => ButtonPreviousText, value); }
		}

		public string CustomText
		{
			get { return GetValue(() => CustomText); }
			set { SetValue(() => CustomText, value); }
		}

		public string CustomLabelText
		{
			get { return GetValue(() => CustomLabelText); }
			set { SetValue(() => CustomLabelText, value); }
		}

		private bool nextButtonEnabled;

        public bool NextButtonEnabled
		{
			get
            {
                // The getter recomputes from the bundle on every read, overwriting the backing
                // field and any value set directly. For example, AVR "0", SAM "1" and AVR32 "0"
                // give true.
                nextButtonEnabled = (this.IsAVRSelected || this.IsSAMSelected) || this.IsAVR32Selected;
                return nextButtonEnabled;
            }
			set
			{
				nextButtonEnabled = value;
				// The notification makes bindings read the getter again, which refreshes the value
				// from the bundle.
				OnPropertyChanged("NextButtonEnabled");
			}
		}

		public ICommand EnableNextButtonCommand
		{
			get
			{
				// Returns a new command on each read. Executing it re-evaluates the selection rule
				// and raises the button's change notification.
				return new RelayCommand((param) =>
				{
					this.NextButtonEnabled = (this.IsAVRSelected || this.IsSAMSelected) || this.IsAVR32Selected;
				});
			}
		}

		public ArchitectureSelectionPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
		{
			// Reads the current bundle variables so the initial button state matches them.
			this.NextButtonEnabled = (this.IsAVRSelected || this.IsSAMSelected) || this.IsAVR32Selected;
			this.Title = "Select Architecture";
			this.ButtonCancelText = LocalizationReader.GetString("Button_Cancel");
			this.ButtonPreviousText = LocalizationReader.GetString("Button_Previous");
		}

		public ArchitectureSelectionPageViewModel() : this(null)
		{
		}

		public override bool OnPassiveMode()
		{
			return true;
		}

		public override bool OnSilentMode()
		{
			return true;
		}

		public string AVRSELECTEDNAME
		{
			get { return "AVRSELECTED"; }	
		}

		public bool IsAVRSelected
		{
			// True only when the variable is exactly "1".
			get { return ReadVariableFromBundle(AVRSELECTEDNAME).Equals("1"); }
			set
			{
				// The bundle is written before the local store, so the getter, which reads the
				// bundle, already returns the new value when notification fires.
				WriteVariableToBundle(AVRSELECTEDNAME, (value ? "1" : "0"), false);

				SetValue(() => IsAVRSelected, value);
				OnPropertyChanged("IsAVRSelected");
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}

		public string SAMSELECTEDNAME
		{
			get { return "SAMSELECTED"; }
		}

		public bool IsSAMSelected
		{
			get { return ReadVariableFromBundle(SAMSELECTEDNAME).Equals("1"); }
			set
			{
				WriteVariableToBundle(SAMSELECTEDNAME, (value ? "1" : "0"), false);
				SetValue(() => IsSAMSelected, value);
				OnPropertyChanged("IsSAMSelected");
			}
		}

		public string AVR32SELECTEDNAME
		{
			get { return "AVR32SELECTED"; }
		}

		public bool IsAVR32Selected
		{
			get { return ReadVariableFromBundle(AVR32SELECTEDNAME).Equals("1"); }
			set
			{
				WriteVariableToBundle(AVR32SELECTEDNAME, (value ? "1" : "0"), false);
				SetValue(() => IsAVR32Selected, value);
				OnPropertyChanged("IsAVR32Selected");
			}
		}

		public string RepairNoteText
		{
			get
			{
				// Returns an empty string outside the maintenance sequence.
				return IsMaintenanceSequence() ? "Unchecking a component will uninstall it." : string.Empty;
			}
		}

		private bool IsMaintenanceSequence()
		{
			// An exact type comparison, so a subclass of the maintenance sequence does not count.
			return MainWindowViewModel.PageStateMachine != null &&
				MainWindowViewModel.PageStateMachine.GetType() == typeof(Xeam.VisualInstaller.Pages.PageStateMachineMaintenanceUiSequence);
		}
	}
}

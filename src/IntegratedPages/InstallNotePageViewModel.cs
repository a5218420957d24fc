/*
 * View model for the important-notes page. It sets the title and button texts, enables Next from
 * the start and holds a single fixed note with Show set to true. EnableNextButtonCommand only ever
 * sets NextButtonEnabled to true, so it cannot disable the button. Both silent and passive modes
 * return true, and IsWindows7 reports whether the OS version is 6.1.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xeam.VisualInstaller;
using System;
using Xeam.Base.MVVM;
using System.Windows.Input;

namespace as_bootstrapper.Ui.IntegratedPages
{
	public class InstallNotePageViewModel : PageViewModelBase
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

		public bool NextButtonEnabled
		{
			get { return GetValue(() => NextButtonEnabled); }
			set { SetValue(() => NextButtonEnabled, value); }
		}

		public IList<Note> Notes
		{
			get { return GetValue(() => Notes); }
			set { SetValue(() => Notes, value); }
		}

		public ICommand EnableNextButtonCommand
		{
			get
			{
				return new RelayCommand((param) =>
				{
					// Each read of the property returns a new command instance.
					this.NextButtonEnabled = true;
				});
			}
		}

		public InstallNotePageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
		{
			// Next starts enabled, so the user can continue without any further action on the
			// note.
			this.NextButtonEnabled = true;

			this.Title = "Important notes";
			this.ButtonCancelText = LocalizationReader.GetString("Button_Cancel");
			this.ButtonPreviousText = LocalizationReader.GetString("Button_Previous");

			this.Notes = new List<Note>()
			{
				new Note()
					{
						Title = "Device Header File Versions",
						Body = "Some of the device headers are updated. To install different versions, use the Device Pack Manager in the Tools menu. To set a version for a project, open the Components tab in the project properties.",
						Show = true,
					}
			};
		}

		public bool IsWindows7
		{
			get
			{
				// Both Windows 7 and Windows Server 2008 R2 report version 6.1, so either makes
				// this true.
				return Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1;
			}
		}


        /// <summary>
        /// Chains with a null main window model, and the fixed texts and note are still set.
        /// </summary>
        public InstallNotePageViewModel()
            : this(null)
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
	}
}

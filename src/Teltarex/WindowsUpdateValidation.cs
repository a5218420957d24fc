/*
 * Checks whether the Windows updates listed for the current OS version are installed, as a system
 * validation item exported through MEF. Execute calls CheckWindowsUpdate, which picks essential
 * and optional update lists by the VersionNT prefix, queries installed hotfixes through WMI, drops
 * updates satisfied directly or through an alias, and turns the rest into a log entry, the Detail
 * text and a ValidationState. The lists live in properties shared by the private methods, so the
 * Get…KBsForOS calls must come before CheckListOfWindowsUpdatesAvailable, which must come before
 * the GetMissing calls. A background thread raises cycling progress while the check runs.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Threading;
using Xeam.VisualInstaller.SystemValidation;


#endregion

namespace as_bootstrapper.Ui.Teltarex
{
	/// <summary>
	/// An update identity: an ID string matched against hotfix records, a help URL, and alias
	/// updates whose presence counts as this update being installed.
	/// </summary>
	internal class WindowsUpdate
	{
		#region Properties

		public String WindowsUpdateID { get; private set; }

		public Uri WindowsUpdateUrl { get; private set; }

		/// <summary>
		/// Empty for the two-argument constructor; the three-argument constructor stores the
		/// caller's list as passed.
		/// </summary>
		public List<WindowsUpdate> AliasKBs { get; private set; }

		#endregion

		#region Construction


		public WindowsUpdate(String windowsUpdateID, Uri windowsUpdateUri)
		{
			WindowsUpdateID = windowsUpdateID;
			WindowsUpdateUrl = windowsUpdateUri;
			AliasKBs = new List<WindowsUpdate>();
		}

		public WindowsUpdate(String windowsUpdateID, Uri windowsUpdateUri,List<WindowsUpdate> aliasKbs)
		{
			WindowsUpdateID = windowsUpdateID;
			WindowsUpdateUrl = windowsUpdateUri;
			AliasKBs = aliasKbs;
		}


		/// <summary>
		/// Null and objects that are not a WindowsUpdate are never equal; anything else goes to the
		/// typed overload.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj == null) return false;
			WindowsUpdate p = obj as WindowsUpdate;
			if (p == null) return false;

			return (Equals(p));
		}

		/// <summary>
		/// Compares ID and URL only and ignores AliasKBs, so a copy built without aliases still
		/// equals the original in List.Contains lookups.
		/// </summary>
		public bool Equals(WindowsUpdate other)
		{
			if (other == null) return false;
			return (WindowsUpdateID.Equals(other.WindowsUpdateID) && WindowsUpdateUrl.Equals(other.WindowsUpdateUrl));
		}

		/// <summary>
		/// Combines the same two fields that Equals uses, so equal instances always get equal
		/// hashes; unchecked lets the product wrap on overflow instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				return WindowsUpdateID.GetHashCode() * WindowsUpdateUrl.GetHashCode();
			}
		}
	
		#endregion
	}


	[Export(typeof(ISystemValidationItem))]
	internal class WindowsUpdateValidation : SystemValidationBase
	{
		#region Fields
		/// <summary>
		/// Progress thread state: StopProgress sets the abort flag and ProgressThreadProc polls it;
		/// the increment is fixed when the thread starts.
		/// </summary>
		private Thread _progressThread;
		private Boolean _progressThreadAbort;
		private Int32 _progressIncrement;
		#endregion
	
		#region Properties

		/// <summary>
		/// The first two lists are rebuilt on every run by the Get…KBsForOS methods; the installed
		/// list is rebuilt by CheckListOfWindowsUpdatesAvailable.
		/// </summary>
		private List<WindowsUpdate> EssentialWindowsUpdates { get; set; }
		private List<WindowsUpdate> OptionalWindowsUpdates { get; set; }
		private List<WindowsUpdate> InstalledWindowsUpdates { get; set; }
		private String OSVersionNT { get; set; }
		#endregion

		#region Utility
		public static string WindowsUpdateToString(WindowsUpdate windowsUpdate)
		{
			return string.Join(": ", windowsUpdate.WindowsUpdateID, windowsUpdate.WindowsUpdateUrl);
		}
		/// <summary>
		/// Returns Ok when no updates are listed or all listed updates are present, and Error when
		/// an essential update is missing. Returns Warning when only optional updates are missing,
		/// when the error-as-warning switch applies, or when any step throws.
		/// </summary>
		private ValidationState CheckWindowsUpdate()
		{
			ValidationState windowsUpdateState = ValidationState.Uninitialized;
			try
			{
				// Starts a background thread that keeps advancing progress until StopProgress runs
				// in the finally block.
				SendProgress(2);
				Model.Logger.Log("Checking whether Windows is upto date");

				// VersionNT, read from the engine's string variables, decides which update lists
				// apply; it is stored for the two list builders called next.
				OSVersionNT = Engine.StringVariables["VersionNT"];
				GetEssentialKBsForOS();
				GetOptionalKBsForOS();

				// For a VersionNT matching none of the prefixes, both lists are empty, so WMI is
				// not queried and the result is Ok.
				if (EssentialWindowsUpdates.Count>0 || OptionalWindowsUpdates.Count>0)
				{
					Model.Logger.Log(String.Format("We are searching for Essential Windows Updates \n{0}\n and Optional Windows Updates \n{1}\n", String.Join("\n", this.EssentialWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)), string.Join("\n", this.OptionalWindowsUpdates.ConvertAll<string>(WindowsUpdateToString))));

					// Fills InstalledWindowsUpdates, which both missing-list methods read.
					CheckListOfWindowsUpdatesAvailable();
					
					List<WindowsUpdate> missingEssentialWindowsUpdates = GetMissingEssentialWindowsKBs();
					List<WindowsUpdate> missingOptionalWindowsUpdates = GetMissingOptionalWindowsKBs();

					if (missingEssentialWindowsUpdates.Count > 0 || missingOptionalWindowsUpdates.Count > 0)
					{
						Model.Logger.Log(String.Format("Please install the following Windows Updates:\nEssential Windows Updates: {0}\n{1}\nOptional Windows Updates(Data Visualizer Rendering): {2}\n{3}\n\n \t \t \t (or) \nConsider updating Windows from Control Panel -> Windows Update.", missingEssentialWindowsUpdates.Count, string.Join("\n", missingEssentialWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)), missingOptionalWindowsUpdates.Count, string.Join("\n", missingOptionalWindowsUpdates.ConvertAll<string>(WindowsUpdateToString))));
						Detail = "Please install the following Windows Updates:\n";
						if (missingEssentialWindowsUpdates.Count > 0)
						{
							Detail += String.Format("Essential Windows Updates: {0}\n{1}\n", missingEssentialWindowsUpdates.Count, string.Join("\n", missingEssentialWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)));

						}
						if (missingOptionalWindowsUpdates.Count>0)
						{
							Detail += String.Format("Optional Windows Updates(Data Visualizer Rendering): {0}\n{1}\n", missingOptionalWindowsUpdates.Count, string.Join("\n", missingOptionalWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)));
						}
						Detail += "\n \t \t \t (or) \nConsider updating Windows from Control Panel -> Windows Update.";
						// A case-insensitive /SystemValidationErrorAsWarning command-line
						// argument, or any non-empty AS_BOOTSTRAPPER_ERROR_AS_WARNING environment
						// variable, downgrades the result to Warning.
						bool errorAsWarning = Model.Command.GetCommandLineArgs().Any(c => c.Equals("/SystemValidationErrorAsWarning", StringComparison.InvariantCultureIgnoreCase))
							|| !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("AS_BOOTSTRAPPER_ERROR_AS_WARNING"));
						// Example: one missing essential update and one missing optional update
						// give Error; no missing essential updates and one missing optional update
						// give Warning.
						ValidationState missingUpdatesState = (missingEssentialWindowsUpdates.Count > 0) ? ValidationState.Error : ValidationState.Warning;
						windowsUpdateState = errorAsWarning ? ValidationState.Warning : missingUpdatesState;
					}
					// The exact complement of the branch above, so windowsUpdateState is always
					// assigned once this block is reached.
					if (missingEssentialWindowsUpdates.Count == 0 && missingOptionalWindowsUpdates.Count == 0)
					{
						Model.Logger.Log(String.Format("Essential Windows Updates available:\n{0}\n\nOptional Windows Updates available:\n{1}", String.Join("\n", this.EssentialWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)), string.Join("\n", this.OptionalWindowsUpdates.ConvertAll<string>(WindowsUpdateToString))));
						Detail = String.Format("Essential Windows Updates available:\n{0}\n\nOptional Windows Updates available:\n{1}", string.Join("\n", this.EssentialWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)), String.Join("\n", this.OptionalWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)));
						windowsUpdateState = ValidationState.Ok;
					}
				}
				else
				{
					Model.Logger.Log("All required Windows updates available");
					Detail = "All required Windows updates available";
					windowsUpdateState = ValidationState.Ok;
				}


			}

			catch (Exception e)
			{

				// A failure in the version lookup, the WMI query or the list processing is
				// reported as a Warning, with the full expected lists in Detail so the user can
				// check them by hand.
				Model.Logger.Log(string.Format("Unable to check whether Windows is up to date due to exception {0}.\nPlease ensure the following Windows Updates are installed from Control Panel -> Windows Update:\n\nEssential Windows Updates:\n{1}\n\nOptional Windows Updates:\n{2}\n\n \t \t \t (or) \n\nConsider updating Windows from Control Panel -> Windows Update.",
					e.Message,
					string.Join("\n", this.EssentialWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)),
					String.Join("\n", this.OptionalWindowsUpdates.ConvertAll<string>(WindowsUpdateToString))));
				Detail = string.Format("Unable to check whether Windows is up to date.\nPlease ensure the following Windows Updates are installed from Control Panel -> Windows Update:\n\nEssential Windows Updates:\n{0}\n\nOptional Windows Updates:\n{1}\n\n \t \t \t (or) \n\nConsider updating Windows from Control Panel -> Windows Update.",
					string.Join("\n", this.EssentialWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)),
					String.Join("\n", this.OptionalWindowsUpdates.ConvertAll<string>(WindowsUpdateToString)));
				windowsUpdateState = ValidationState.Warning;

			}
			finally
			{
				// Runs on success and failure alike, so the progress thread's loop ends.
				StopProgress();
			}
			return windowsUpdateState;
		}

		/// <summary>
		/// Collects every listed update and alias once, then scans the Win32_QuickFixEngineering
		/// instances and records each listed ID that equals an instance's HotFixID or
		/// ServicePackInEffect.
		/// </summary>
		private void CheckListOfWindowsUpdatesAvailable()
		{
			InstalledWindowsUpdates = new List<WindowsUpdate>();

			// De-duplicated through Equals, so an ID that appears in several lists or as an alias
			// is compared against the hotfixes only once.
			List<WindowsUpdate> windowsUpdatesWithAliases = new List<WindowsUpdate>();
			foreach (WindowsUpdate windowsUpdate in EssentialWindowsUpdates)
			{
				if (!windowsUpdatesWithAliases.Contains(windowsUpdate)) windowsUpdatesWithAliases.Add(windowsUpdate);

				foreach (WindowsUpdate windowsUpdateAliasKB in windowsUpdate.AliasKBs)
				{
					if (!windowsUpdatesWithAliases.Contains(windowsUpdateAliasKB)) windowsUpdatesWithAliases.Add(windowsUpdateAliasKB);
				}
			}
			foreach (WindowsUpdate windowsUpdate in OptionalWindowsUpdates)
			{
				if (!windowsUpdatesWithAliases.Contains(windowsUpdate)) windowsUpdatesWithAliases.Add(windowsUpdate);
				foreach (WindowsUpdate windowsUpdateAliasKB in windowsUpdate.AliasKBs)
				{
					if (!windowsUpdatesWithAliases.Contains(windowsUpdateAliasKB)) windowsUpdatesWithAliases.Add(windowsUpdateAliasKB);
				}
			}



			using (ManagementClass mc = new ManagementClass("Win32_QuickFixEngineering"))
			using (ManagementObjectCollection moc = mc.GetInstances())
			if (moc.Count != 0)
			{
				// Each hotfix is logged first, then matched against the whole combined list.
				foreach (ManagementObject quickFix in moc)
				{
					Model.Logger.Log(string.Format("Hotfix present in the machine \t Description: {0} \t HotFixID: {1} \t ServicePackInEffect: {2} \r\n ",
						quickFix["Description"], quickFix["HotFixID"], quickFix["ServicePackInEffect"]));

					string hotFixId = (string)quickFix["HotFixID"];
					string servicePackId = (string)quickFix["ServicePackInEffect"];

					foreach (WindowsUpdate windowsUpdateWithAlias in windowsUpdatesWithAliases)
					{
                        // An exact, case-sensitive string comparison; a null HotFixID or
                        // ServicePackInEffect simply fails to match.
                        if (hotFixId == windowsUpdateWithAlias.WindowsUpdateID || servicePackId == windowsUpdateWithAlias.WindowsUpdateID)
						{
							// Stores a copy without aliases, which still matches the original
							// entries in later Contains checks because Equals ignores aliases. The
							// Contains guard stops two hotfix records with the same ID from
							// producing duplicates.
							if (!InstalledWindowsUpdates.Contains(windowsUpdateWithAlias))
							InstalledWindowsUpdates.Add(new WindowsUpdate(windowsUpdateWithAlias.WindowsUpdateID, windowsUpdateWithAlias.WindowsUpdateUrl));
						}
					}
					// Each WMI object is disposed after use; the collection and the class are
					// disposed by the using statements.
					quickFix.Dispose();

				}
			}
		}


		/// <summary>
		/// Chooses the essential updates by VersionNT prefix, testing "6.3", then "6.2", then
		/// "6.1"; any other value leaves the list empty.
		/// </summary>
		private void GetEssentialKBsForOS()
		{
			EssentialWindowsUpdates = new List<WindowsUpdate>();
			if (OSVersionNT.StartsWith("6.3"))
			{
				EssentialWindowsUpdates.Add(new WindowsUpdate("KB2999226", new Uri("https://support.microsoft.com/en-in/kb/2999226")));
				EssentialWindowsUpdates.Add(new WindowsUpdate("KB2919355", new Uri("https://support.microsoft.com/en-in/kb/2919355")));


			}
			else if (OSVersionNT.StartsWith("6.2"))
			{
				EssentialWindowsUpdates.Add(new WindowsUpdate("KB2999226", new Uri("https://support.microsoft.com/en-in/kb/2999226")));

			}
			else if (OSVersionNT.StartsWith("6.1"))
			{
				EssentialWindowsUpdates.Add(new WindowsUpdate("KB2999226", new Uri("https://support.microsoft.com/en-in/kb/2999226")));
			}
		}


		/// <summary>
		/// Uses the same prefix choice for optional updates: on "6.3" and "6.2", KB2978092 carries
		/// one alias, and on "6.1" two updates are listed without aliases.
		/// </summary>
		private void GetOptionalKBsForOS()
		{
			OptionalWindowsUpdates = new List<WindowsUpdate>();
			if (OSVersionNT.StartsWith("6.3"))
			{
				List<WindowsUpdate> windowsUpdateAliasKBs = new List<WindowsUpdate>();
				windowsUpdateAliasKBs.Add(new WindowsUpdate("KB2975719", new Uri("https://support.microsoft.com/en-us/help/2975719")));
				OptionalWindowsUpdates.Add(new WindowsUpdate("KB2978092", new Uri("https://support.microsoft.com/en-us/help/2978092"),windowsUpdateAliasKBs));
			}
			else if (OSVersionNT.StartsWith("6.2"))
			{
				List<WindowsUpdate> windowsUpdateAliasKBs = new List<WindowsUpdate>();
				windowsUpdateAliasKBs.Add(new WindowsUpdate("KB2975331", new Uri("https://support.microsoft.com/en-us/help/2975331")));
				OptionalWindowsUpdates.Add(new WindowsUpdate("KB2978092", new Uri("https://support.microsoft.com/en-us/help/2978092"), windowsUpdateAliasKBs));

			}
			else if (OSVersionNT.StartsWith("6.1"))
			{
				OptionalWindowsUpdates.Add(new WindowsUpdate("KB2670838", new Uri("https://support.microsoft.com/en-us/help/2670838")));
				OptionalWindowsUpdates.Add(new WindowsUpdate("KB2978092", new Uri("https://support.microsoft.com/en-us/help/2978092")));
			}
		}

		/// <summary>
		/// An essential update counts as missing only if neither it nor any of its aliases is in
		/// InstalledWindowsUpdates. The first installed alias found is logged and ends the alias
		/// search.
		/// </summary>
		private List<WindowsUpdate> GetMissingEssentialWindowsKBs()
		{
			List<WindowsUpdate> WindowsUpdatesMissingOnCurrentOs = EssentialWindowsUpdates.Where(x => !InstalledWindowsUpdates.Contains(x)).ToList();
			List<WindowsUpdate> WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias = new List<WindowsUpdate>();

			if (WindowsUpdatesMissingOnCurrentOs != null && WindowsUpdatesMissingOnCurrentOs.Count > 0)
			{
				foreach (WindowsUpdate windowsUpdateMissingOnCurrentOs in WindowsUpdatesMissingOnCurrentOs)
				{
					bool aliasFound = false;
					foreach (WindowsUpdate windowsUpdateAliasKB in windowsUpdateMissingOnCurrentOs.AliasKBs)
					{
						if (InstalledWindowsUpdates.Contains(windowsUpdateAliasKB))
						{
							aliasFound = true;
							Model.Logger.Log(string.Format("Windows KB {0} present in the machine which is alias for {1} \r\n ", windowsUpdateAliasKB.WindowsUpdateID, windowsUpdateMissingOnCurrentOs.WindowsUpdateID));
							break;
						}
					}
					if(!aliasFound) 
					if (!WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias.Contains(windowsUpdateMissingOnCurrentOs)) WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias.Add(windowsUpdateMissingOnCurrentOs);

				}
			}
			return WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias; 

		}

		/// <summary>
		/// Applies the same rule to the optional list. Example on a "6.3" machine: if WMI reports
		/// KB2975719 but not KB2978092, the alias is found and the returned list is empty.
		/// </summary>
		private List<WindowsUpdate> GetMissingOptionalWindowsKBs()
		{
			List<WindowsUpdate> WindowsUpdatesMissingOnCurrentOs = OptionalWindowsUpdates.Where(x=> !InstalledWindowsUpdates.Contains(x)).ToList();
			List<WindowsUpdate> WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias = new List<WindowsUpdate>();

			if (WindowsUpdatesMissingOnCurrentOs != null && WindowsUpdatesMissingOnCurrentOs.Count > 0)
			{
				foreach (WindowsUpdate windowsUpdateMissingOnCurrentOs in WindowsUpdatesMissingOnCurrentOs)
				{
					bool aliasFound = false;
					foreach (WindowsUpdate windowsUpdateAliasKB in windowsUpdateMissingOnCurrentOs.AliasKBs)
					{
						if (InstalledWindowsUpdates.Contains(windowsUpdateAliasKB))
						{
							aliasFound = true;
							Model.Logger.Log(string.Format("Windows KB {0} present in the machine which is alias for {1} \r\n ",windowsUpdateAliasKB.WindowsUpdateID, windowsUpdateMissingOnCurrentOs.WindowsUpdateID));
							break;
						}
					}
					if (!aliasFound)
						if (!WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias.Contains(windowsUpdateMissingOnCurrentOs)) WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias.Add(windowsUpdateMissingOnCurrentOs);

				}
			}
			return WindowsUpdatesMissingOnCurrentOsAfterCheckingWithAlias;
		}

		#endregion
	
		#region SystemValidationBase Members

		/// <summary>
		/// Wraps the check so that an exception escaping it still produces a Warning, then reports
		/// the state through RaiseCompleted.
		/// </summary>
		public override void Execute()
		{
			ValidationState state = ValidationState.Uninitialized;

			try
			{
				state = CheckWindowsUpdate();
			}
			catch (Exception e)
			{
				Model.Logger.Log(string.Format("Unable to check whether Windows is up to date due to exception {0}. Please take appropriate action from Control Panel -> Windows Update", e.Message));
				Detail = "Unable to check whether Windows is up to date. Please take appropriate action from Control Panel -> Windows Update";
				state = ValidationState.Warning;
			}

			// Kept separate from the check, so a failure while raising completion is logged and
			// only the Detail text is reset; the state is not raised a second time.
			try
			{
				// notify about result
				RaiseCompleted(state);
			}
			catch(Exception e)
			{
				Model.Logger.Log(string.Format("Unable to check whether Windows is up to date due to exception {0}. Please take appropriate action from Control Panel -> Windows Update", e.Message));

				// try again to set meaningfull detail text
				Detail = "Unable to check whether Windows is up to date. Please take appropriate action from Control Panel -> Windows Update";
			}
		}

		/// <summary>
		/// This item has no help action: it always completes with NoProblem, its button and
		/// progress indicators are hidden, and the property setters discard their values.
		/// </summary>
		public override void ExecuteHelpAction()
		{
			RaiseHelpActionCompleted(HelpActionResult.NoProblem, "No problem");
		}

		public override string HelpActionButtonText
		{
			get { return string.Empty; }
			set { }
		}

		public override string HelpActionExecuteText
		{
			get { return string.Empty; }
			set { }
		}

		/// <summary>
		/// Clears Detail so that text from an earlier run does not show before Execute.
		/// </summary>
		public override void Initialize()
		{
			Text = "Windows Update";
			Detail = string.Empty;
		}

		public override bool ShowHelpActionButton
		{
			get { return false; }
			set { }
		}

		public override bool ShowProgressOnHelpAction
		{
			get { return false; }
			set { }
		}

		public override bool ShowProgressRingOnHelpAction
		{
			get { return false; }
			set { }
		}


		public override string ValidationItemNodeName
		{
			get
			{
				return "WindowsUpdateValidation";
			}
		}

		#endregion

		#region Progress

		/// <summary>
		/// Starts a new thread on each call, clearing the abort flag first so that an earlier
		/// StopProgress does not end it at once.
		/// </summary>
		protected void SendProgress(Int32 progressIncrement)
		{
			_progressThread = new Thread(ProgressThreadProc);
			_progressThreadAbort = false;
			_progressIncrement = progressIncrement;
			_progressThread.Start();
		}

		protected void StopProgress()
		{
			_progressThreadAbort = true;
		}

		/// <summary>
		/// Raises a growing total once a second and resets to zero after reaching 90, so the
		/// display cycles until the abort flag is seen. With an increment of 2 it raises 2, 4, … 90
		/// and then 2 again. The loop ends after its current one-second sleep once StopProgress has
		/// run.
		/// </summary>
		private void ProgressThreadProc()
		{
			Int32 totalProgress = 0;

			while (!_progressThreadAbort && totalProgress <= 100)
			{
				totalProgress += _progressIncrement;
				RaiseProgressChanged(totalProgress);

				Thread.Sleep(1000);

				if (totalProgress >= 90)
				{
					totalProgress = 0;
				}
			}
		}

		#endregion
	}
}

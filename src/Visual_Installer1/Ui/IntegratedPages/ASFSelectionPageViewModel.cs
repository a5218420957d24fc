/*
 * View model for the ASF selection page. It supplies the page's text and Next-button state, and
 * keeps the ASF checkbox in the bundle variable ASFSELECTED as "1" or "0". When the main window
 * runs the maintenance page sequence, it swaps the Next button for a Repair command and label. Its
 * properties are stored through the base class's GetValue and SetValue, and its silent and passive
 * hooks both return true.
 */
using System.Windows.Input;

using Xeam.VisualInstaller;
using Xeam.Base.MVVM;
using System;
using Xeam.Base;
using Xeam.VisualInstaller.Pages;

namespace Visual_Installer1.Ui.IntegratedPages
{
    public class ASFSelectionPageViewModel : PageViewModelBase
    {
        #region String Fields

        /// <summary>
        /// Bundle variable name shared by the IsASFSelected getter and setter.
        /// </summary>
        private const string IS_ASF_SELECTED_STR = "ASFSELECTED";
       
        #endregion
        #region Properties
        public string Title
        {
            get
            {
                return GetValue(() => Title);
            }
            set
            {
                SetValue(() => Title, value);
            }
        }

        public string SubTitle
        {
            get
            {
                return GetValue(() => SubTitle);
            }
            set
            {
                SetValue(() => SubTitle, value);
            }
        }

        public string ButtonCancelText
        {
            get
            {
                return GetValue(() => ButtonCancelText);
            }
            set
            {
                SetValue(() => ButtonCancelText, value);
            }
        }

        public string ButtonPreviousText
        {
            get
            {
                return GetValue(() => ButtonPreviousText);
            }
            set
            {
                SetValue(() => ButtonPreviousText, value);
            }
        }

        public string CustomText
        {
            get
            {
                return GetValue(() => CustomText);
            }
            set
            {
                SetValue(() => CustomText, value);
            }
        }

        public string CustomLabelText
        {
            get
            {
                return GetValue(() => CustomLabelText);
            }
            set
            {
                SetValue(() => CustomLabelText, value);
            }
        }

        public bool NextButtonEnabled
        {
            get
            {
                return GetValue(() => NextButtonEnabled);
            }
            set
            {
                SetValue(() => NextButtonEnabled, value);
            }
        }

        public ICommand EnableNextButtonCommand
        {
            get
            {
                // A new command is built on each read; running it ignores its parameter and sets
                // NextButtonEnabled to true.
                return new RelayCommand(param => { NextButtonEnabled = true; } );
            }
        }
        #endregion
        #region Construction

        /// <summary>
        /// Starts with Next enabled and fills in the title, the subtitle and the localized Cancel
        /// and Previous labels.
        /// </summary>
        public ASFSelectionPageViewModel(MainWindowViewModel mainViewModel)
            : base(mainViewModel)
        {
            
                NextButtonEnabled = true;
            
            Title = "Select extensions";
            SubTitle = "The Teltarex® Software Framework (ASF) is a MCU software library providing a large collection of embedded software for Teltarex flash MCUs: megaAVR, AVR XMEGA, AVR UC3, and SAM devices.";

            ButtonCancelText = LocalizationReader.GetString("Button_Cancel");
            ButtonPreviousText = LocalizationReader.GetString("Button_Previous");

        }

        /// <summary>
        /// Passes null as the main window view model to the main constructor.
        /// </summary>
        public ASFSelectionPageViewModel()
            : this(null)
        {
        }
        #endregion

        /// <summary>
        /// True only when the bundle variable reads exactly "1". The setter first writes "1" or "0"
        /// to the bundle, then stores the value and raises change notification.
        /// </summary>
        public bool IsASFSelected
        {
            get 
            {
                return ReadVariableFromBundle(IS_ASF_SELECTED_STR).Equals("1");
            }
            set 
            {
                WriteVariableToBundle(IS_ASF_SELECTED_STR, value ? "1" : "0", false);
                SetValue(() => IsASFSelected, value);
                OnPropertyChanged("IsASFSelected");
            }
        }

        #region Overrides from PageViewModelBase

        /// <summary>
        /// In the maintenance sequence, returns RepairCommand from a newly created
        /// MaintenanceWelcomePageViewModel on the same main window model; otherwise returns the
        /// base NextCommand.
        /// </summary>
        public ICommand CustomNextCommand
        {
            get
            {
                if(IsMaintenanceSequence())
                {
                    return new MaintenanceWelcomePageViewModel(MainWindowViewModel).RepairCommand;
                }
                else
                {
                    return NextCommand; 
                }
            }
        }

        /// <summary>
        /// Pairs with CustomNextCommand: the localized Repair label in maintenance, the base Next
        /// text otherwise.
        /// </summary>
        public string CustomNextButtonText
        {
            get
            {
                if (IsMaintenanceSequence())
                    return LocalizationReader.GetString("Button_Repair");
                else
                    return NextButtonText;
            }
        }


        public string RepairNoteText
        {
            get
            {
               // Empty outside maintenance, so the note shows no text there.
               return IsMaintenanceSequence() ? "Unchecking a component will uninstall it." : string.Empty;
            }
        }
        #endregion

        #region Controls
        /// <summary>
        /// Both modes return true in every case; the page's OnPassiveInstall and OnSilentInstall
        /// pass these results on.
        /// </summary>
        public override bool OnPassiveMode()
        {
            return true;
        }

        public override bool OnSilentMode()
        {
            return true;
        }
        #endregion

        #region Utility

        /// <summary>
        /// Compares the exact type, so a state machine whose type derives from
        /// PageStateMachineMaintenanceUiSequence does not count, and a null state machine gives
        /// false.
        /// </summary>
        private bool IsMaintenanceSequence()
        {
            return MainWindowViewModel.PageStateMachine != null
                   && MainWindowViewModel.PageStateMachine.GetType() == typeof (PageStateMachineMaintenanceUiSequence);
        }
        #endregion
    }
    }

/*
 * A wizard page view model for choosing the disc device to burn data or audio to, or just to show
 * device information when not in burn mode. RefreshPage switches the page into audio mode for the
 * BurnAudio wizard, and that flag drives the audio checks and hides the project type choice.
 * CanMoveToNextPage reports problems through ErrorText and ErrorMessageImage, while
 * MoveNextPageCommandExecute repeats some checks with message boxes and then records the chosen
 * device in BaseApp.CurrentDevice. The UsedSpace override reports zero whenever erasing is
 * selected, so every space check below treats a disc chosen for erasing as empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
	/// <summary>
	/// Implements <see cref="ViewModelItemIPhysicalDevice"/> and <see cref="IDTWizardPage{TDTWizardVM}"/>
	/// </summary>
	public class DataAudioDeviceSelectionVM : DeviceInfo
	{
		private bool bProtected = false;

		private bool bBootable = false;

		/// <summary>
		/// Set to true by RefreshPage when the wizard burns audio; it drives the audio-only checks
		/// and collapses ProjectTypeVisibility.
		/// </summary>
		private bool bAudio = false;


		private bool _isEditMode;
		public bool IsEditMode
		{
			get => _isEditMode;
			set
			{
				if (_isEditMode == value)
				{
					return;
				}
				_isEditMode = value;
				OnPropertyChanged(nameof(IsEditMode));
			}
		}
		
		


		/// <summary>
		/// we need this to set focus correctly
		/// </summary>
		public Wrapper<FrameworkElement> ElementToReturnFocusTo = new Wrapper<FrameworkElement>(null);


		/// <summary>
		/// Initializes a new instance of the <see cref="DataAudioDeviceSelectionVM" /> class.
		/// </summary>
		/// <param name="wizard">The wizard.</param>
		/// <param name="isBurnMode">if set to <c>true</c> [is burn mode].</param>
		public DataAudioDeviceSelectionVM(DTWizardBase wizard, bool isBurnMode = true, bool isEditMode = false)
			: base(wizard, isBurnMode)
		{
			IsEditMode = isEditMode;
			// Called here as well as in OnShowPage, so the audio flag and device graphics are in
			// place before the page is first shown.
			RefreshPage();
		}

		public override void OnShowPage()
		{
			RefreshPage();
			// Both null-conditionals let this skip focusing when no element has been recorded.
			ElementToReturnFocusTo?.Value?.Focus();
			base.OnShowPage();
		}

		private void RefreshPage()
		{
			if (Wizard.WizardType == ProjectType.BurnAudio)
			{
				// Audio burns always force Finalize on.
				Finalize = true;
				bAudio = true;
			}
			// Raised because NeedErase also changes UsedSpace and the checks that depend on it.
			OnPropertyChanged(nameof(NeedErase));
			RefreshDeviceGraphicalInfo();
		}
		/// <summary>
		/// PageShown call it.
		/// </summary>
		public override bool MovePrevPageCommandExecute()
		{
			return true;
		}

		/// <summary>
		/// Call it when the next button is about to close the Wizard
		/// </summary>
		/// <returns>
		///   <c>true</c> if the next button is clicked, <c>false</c> otherwise.
		/// </returns>
		public override bool MoveNextPageCommandExecute()
		{
			if (IsBurnMode)
			{
				// A disc counts as full only when it has data and no free space. A blank disc
				// (UsedSpace 0) passes. A full disc with NeedErase set also passes, because
				// UsedSpace then reports 0.
				if ((UsedSpace != 0) && (FreeSpace == 0))
				{
					DTMessageBox.Show(Wizard.WizardWindow,
						DTLocalization.GetString((int)ResStringMessage.Error_Selected_Disc_Is_Full), MessageBoxButton.OK,
						MessageBoxImage.Error);
					return false;
				}

				if (bAudio && !EngineHelper.IsCDDisc(CurrentDiskType))
				{
					DTMessageBox.Show(Wizard.WizardWindow,
						DTLocalization.GetString((int)ResStringMessage.Info_Selected_Disc_Is_Not_Audio_Ready),
						MessageBoxButton.OK, MessageBoxImage.Information);
					return false;
				}

				if (bBootable && (UsedSpace != 0) && !EngineHelper.IsRWDisc(CurrentDiskType))
				{
					DTMessageBox.Show(Wizard.WizardWindow,
						DTLocalization.GetString((int)ResStringMessage.Error_Selected_Disc_Could_Not_Contain_Boot_File),
						MessageBoxButton.OK, MessageBoxImage.Error);
					return false;

				}

				// Stores the device's position in PhysicalDevices, or -1 if the current device is
				// not in that list.
				BaseApp.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);
			}
			return base.MoveNextPageCommandExecute();
		}

		/// <summary>
		/// Validates the data for this page.
		/// </summary>
		/// <param name="resetErrorState">if set to <c>true</c> [reset error state].</param>
		/// <param name="notifyLinkedModel">if set to <c>true</c> [notify linked model].</param>
		/// <returns>
		///   <c>true</c> if this instance [can move to next page] the specified reset error state; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
		{
			// While the wizard is locked, the page skips every check below.
			if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
			{
				return true;
			}

			if (IsBurnMode)
			{
				//Check if device is valid
				if (!WizardPageValidations.IsBurnToDiscValid<DataAudioDeviceSelectionVM>(this))
				{
					return false;
				}

				if ((UsedSpace != 0) && (FreeSpace == 0))
				{
					// In audio mode the full-disc case shows the not-audio-ready text instead of
					// the disc-full text.
					ErrorText.TranslationId = bAudio
						? (int) ResStringMessage.Info_Selected_Disc_Is_Not_Audio_Ready
						: (int) ResStringMessage.LblError_Selected_Disc_Is_Full;
					ErrorMessageImage = MessageBoxImage.Exclamation;
					return false;
				}

				if (bAudio && !EngineHelper.IsCDDisc(CurrentDiskType))
				{
					ErrorText.TranslationId = (int)ResStringMessage.Info_Selected_Disc_Is_Not_Audio_Ready;
					ErrorMessageImage = MessageBoxImage.Exclamation;
					return false;
				}

				// This blocks audio burns to a used write-once disc. A used rewritable disc is
				// handled by the erase branch below.
				if (bAudio && UsedSpace != 0 && !EngineHelper.IsRWDisc(CurrentDiskType))
				{
					ErrorText.TranslationId = (int)ResStringMessage.Error_Selected_Disc_Could_Not_Contain_Boot_File;
					ErrorDescription.TranslationId = (int)ResStringMessage.Error_Selected_Disc_For_Audio_Must_Be_CD;
					ErrorMessageImage = MessageBoxImage.Exclamation;
					return false;
				}

				if (VisibilityNeedErase == Visibility.Visible)
				{
					// Choosing to erase only raises an information notice. The base check is then
					// called with resetErrorState false, so the notice set here is not cleared.
					if (NeedErase)
					{
						ErrorText.TranslationId = (int)ResStringMessage.Error_Selected_Disc_Could_Not_Contain_Boot_File;
						ErrorDescription.TranslationId = (int)ResStringMessage.Warning_Selected_Disc_Will_Be_Erased;
						ErrorMessageImage = MessageBoxImage.Information;
						return base.CanMoveToNextPage(false,true);
					}
					// A visible erase option that is not chosen blocks audio burns but lets data
					// burns continue.
					if (bAudio)
					{
						ErrorText.TranslationId = (int)ResStringMessage.Error_Selected_Disc_Must_Be_Erased;
						ErrorMessageImage = MessageBoxImage.Exclamation;
						return false;
					}
				}

			}
			//base class validation
			return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
		}

		/// <summary>
		/// Gets or sets the current physical device.
		/// </summary>
		/// <value>The current physical device.</value>
		public override ViewModelItemIPhysicalDevice CurrentPhysicalDevice
		{
			get => base.CurrentPhysicalDevice;
			set
			{
				// The base setter runs first, so the notifications below see the new device's
				// space and disc type.
				base.CurrentPhysicalDevice = value;
				OnPropertyChanged(nameof(ProjectTypeVisibility));
				OnPropertyChanged(nameof(IsCurrentDeviceDTWritable));
			}
		}

		public Visibility ProjectTypeVisibility
		{
			get
			{
				// The edit/burn choice is shown only for a rewritable disc that has data and free
				// space, outside audio mode.
				if (bProtected || bBootable || bAudio)
				{
					return Visibility.Collapsed;
				}
				if (UsedSpace == 0)
				{
					return Visibility.Collapsed;
				}
				if ((UsedSpace != 0) && (FreeSpace == 0))
				{
					return Visibility.Collapsed;
				}
				if (!EngineHelper.IsRWDisc(CurrentDiskType))
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		protected List<ViewModelItemWithDescription<ProjectContinuationMode>> availableProjectTypes;

		/// <summary>
		/// All properties that represent available project types to continue with.
		/// </summary>
		public List<ViewModelItemWithDescription<ProjectContinuationMode>> AvailableProjectTypes
		{
			get
			{
				// The list is built on first read and reused after that.
				if (availableProjectTypes == null)
				{
					CreateAvailableProjectTypes();
				}
				return availableProjectTypes;
			}
		}

		private void CreateAvailableProjectTypes()
		{
			if (availableProjectTypes == null)
			{
				availableProjectTypes = new List<ViewModelItemWithDescription<ProjectContinuationMode>>();
			}

			// Clearing lets CreateAvailableProjectTypes rebuild the list in place if it is ever
			// called again.
			availableProjectTypes.Clear();

			availableProjectTypes.Add(new ViewModelItemWithDescription<ProjectContinuationMode>((int)ResStringMessage.Edit_Mode,
																	(int)ResStringMessage.Edit_Mode_Description,
																	ProjectContinuationMode.Continue));
			availableProjectTypes.Add(new ViewModelItemWithDescription<ProjectContinuationMode>((int)ResStringMessage.Burn_Mode,
																	(int)ResStringMessage.Burn_Mode_Description,
																	ProjectContinuationMode.New));
			// Handlers are attached before the first option is selected, so a change notification
			// from that selection reaches OnProjectTypeOptionPropertyChanged.
			foreach (ViewModelItemWithDescription<ProjectContinuationMode> item in availableProjectTypes)
			{
				item.PropertyChanged += OnProjectTypeOptionPropertyChanged;
			}
			// The mode is reset to NotDefined and erasing is turned off before the default option
			// is selected.
			CurrentProjectContinuationMode = ProjectContinuationMode.NotDefined;
			NeedErase = false;
			availableProjectTypes.ElementAt(0).IsSelected = true;
		}

		private void OnProjectTypeOptionPropertyChanged(object sender,
			PropertyChangedEventArgs e)
		{
			var optionWithDesc = sender as ViewModelItemWithDescription<ProjectContinuationMode>;

			// Notifications from options being deselected are ignored, so only a newly selected
			// option changes the mode.
			if (optionWithDesc == null || !optionWithDesc.IsSelected)
			{
				return;
			}
			CurrentProjectContinuationMode = optionWithDesc.Value;
		}


		public override void Refresh()
		{
			// Image create and edit wizards do not burn to a device, so the device list is not
			// refreshed for them.
			if (Wizard.WizardType == ProjectType.EditAudioImage || Wizard.WizardType == ProjectType.EditDataImage ||
				Wizard.WizardType == ProjectType.CreateAudioImage || Wizard.WizardType == ProjectType.CreateDataImage)
				return;
			RefreshDevices();


		}

		public override long UsedSpace
		{
			get
			{
				// Example: in burn mode with NeedErase false, a disc holding 500 units reports
				// 500. If the user chooses to erase it, it reports 0, and the full-disc checks no
				// longer apply.
				if (IsBurnMode && !NeedErase)
				{
					return base.UsedSpace;

				}
				else
				{
					return 0;
				}
			}
		}
	}
}

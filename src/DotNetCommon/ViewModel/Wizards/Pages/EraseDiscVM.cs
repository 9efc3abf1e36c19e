/*
 * A wizard page view model for erasing a rewritable disc, built on the device selection in
 * DeviceInfo. The quick and full erase flags are used as a pair: only the quick flag is saved, and
 * CurrentEraseType is derived from it alone. Before advancing, the page requires a valid target
 * device and a rewritable disc, checks the license and feature state, and records the chosen
 * device index on BaseApp.
 */
using System;
using System.Windows;
using JalraLia.NET.Common.Localization;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class EraseDiscVM : DeviceInfo, IEraseMode
	{
       
		bool _isQuickErase;
		public bool IsQuickErase
		{
			get { return _isQuickErase; }
    		set
			{
				if(_isQuickErase == value)
					return;

				_isQuickErase = value;
				OnPropertyChanged("IsQuickErase");
			}
		}

		bool _isFullErase;
		public bool IsFullErase
		{
			get { return _isFullErase; }
    		set
			{
				if(_isFullErase == value)
					return;

				_isFullErase = value;
				
				OnPropertyChanged("CurrentDiscType");
			}
		}
				
		#region OldData
		static bool saved_IsQuickErase;
		#endregion OldData

	    public EraseDiscVM(DTWizardBase wizard) : base(wizard, true)
		{
			PageName.TranslationId = 8101;
			PageName.IsUpperCase = true;
		}

		public override void SetInitialValues()
		{
			base.SetInitialValues();
				
			IsQuickErase = true;
			IsFullErase = false; 
		}

		public override void SaveFieldStates() //save data into memory
		{
			base.SaveFieldStates();
			saved_IsQuickErase = IsQuickErase; 
		}

		protected override void LoadFieldStates() //restore saved data
		{
			base.LoadFieldStates();

			// Full erase is set as the opposite of quick erase, so exactly one of the two is set
			// after a restore.
			IsQuickErase = saved_IsQuickErase;
			IsFullErase = ! IsQuickErase; 		
		}
		public override bool MovePrevPageCommandExecute()
		{
			return false;
		}

    	/// <summary>
    	/// The license check runs first. The page then stays put if the wizard's feature check
    	/// fails. Otherwise, the selected device's position in PhysicalDevices is stored globally.
    	/// </summary>
    	public override bool MoveNextPageCommandExecute()
    	{
			BaseApp.m_License.CheckLicense(TCheckType.Regular);

			if(!Wizard.CheckFeatureState())
				return false;
			
			BaseApp.CurrentDevice = PhysicalDevices.IndexOf(CurrentPhysicalDevice);
			return base.MoveNextPageCommandExecute();
		}

    	#region CustomValidation
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
			if(!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
				return true;

			if(!WizardPageValidations.IsBurnToDiscValid(this))
				return false;

			// Reached only after the general burn target checks pass. A disc that is not
			// rewritable stops the page with a stop icon.
			if(!EngineHelper.IsRWDisc(CurrentDiskType))
			{
				ErrorText.TranslationId = 8731;
				ErrorMessageImage = MessageBoxImage.Stop;
				return false;
			}
			
			return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
		}
    	#endregion CustomValidation
    	#region RedButtonStyle

    	/// <summary>
    	/// TryFindResource returns null when the resource is missing, so the style is then null.
    	/// </summary>
    	public override Style NextButtonStyle
    	{
    		get { return Application.Current.TryFindResource("ButtonOrange") as Style; }
    	}
    	#endregion RedButtonStyle

    	public override void Refresh()
    	{
    		RefreshDevices();
    	}

    	public override bool IsSpeedEnabled
    	{get
    		{
    			// Speed is disabled for no media, unknown media and any disc that is not
    			// rewritable.
    			if(CurrentDiskType == DiskType.dtNO_MEDIA || CurrentDiskType == DiskType.dtUNKNOWN || !EngineHelper.IsRWDisc(CurrentDiskType))
    				return false;

    			return true;

    		}
    	}

		public EraseDiskType CurrentEraseType
		{
			get
			{
				if(IsQuickErase)
					return EraseDiskType.edQuick;
				return EraseDiskType.eqFull;
			}
		}
	}
}

/*
 * Wizard page model for writing a password-protected project to a USB device, built on the USB
 * collection base page. A password is mandatory here: the set-password flag reads true and ignores
 * writes, and both password fields are cleared on init and on restore. Page validation layers
 * space, password and formatting checks over the base result, and space figures are pushed into
 * the linked WriteDataProjectVM. The chosen file system lives in a static field, so it carries
 * over between instances of this page.
 */
using JalraLia.NET.Common;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using System.Windows;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
	public class ProtectUSBVM : USBCollectionDeviceBaseVM, IPasswordSetModel
	{
		/// <summary>
		/// Shared by all instances; written by SaveFieldStates and read back by LoadFieldStates.
		/// </summary>
		private static HDDFS saved_FileSystem;

		public bool IsSetPasswordOptional => false;

		public bool IsSetPasswordChecked
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public bool IsSetPasswordEnabled => true;

		private string _password;
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				if (value == _password)
					return;

				_password = value;
				OnPropertyChanged("Password");
				OnPropertyChanged("NextIsEnabled");
			}
		}

		private string _passwordConfirm;
		public string PasswordConfirm
		{
			get
			{
				return _passwordConfirm;
			}
			set
			{
				if (value == _passwordConfirm)
					return;

				_passwordConfirm = value;
				OnPropertyChanged("PasswordConfirm");
				OnPropertyChanged("NextIsEnabled");
			}
		}

		public string IsSetPasswordCheckBoxTooltip => null;

		/// <summary>
		/// Next is flagged as needing UAC only while formatting.
		/// </summary>
		public override bool NextButtonUacRequired => IsFormatting;

		public bool IsUsbMode => true;

		public ProtectUSBVM(DTWizardBase wizard) : base(wizard)
		{
		}

		/// <summary>
		/// Returns false without delegating to the base implementation.
		/// </summary>
		public override bool MovePrevPageCommandExecute()
		{
			return false;
		}

		public override bool MoveNextPageCommandExecute()
		{
			BaseApp.m_License.CheckLicense(TCheckType.Regular);

			if (!Wizard.CheckFeatureState())
				return false;

			// Checked again here as well as in CanMoveToNextPage, but reported in a modal error
			// box instead of inline error text.
			if (ExceededSpace > 0)
			{
				DTMessageBox.Show(Wizard.WizardWindow,
					DTLocalization.GetString(4438),
					MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			return base.MoveNextPageCommandExecute();
		}

		public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
		{
			// When the wizard is neither unlocked nor fully unlocked, all checks are skipped and
			// Next is allowed.
			if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
				return true;

			// Base checks run first with resetErrorState false, so error text they set is kept.
			if (!base.CanMoveToNextPage(false, notifyLinkedModel))
				return false;

			if (ExceededSpace > 0)
			{
				ErrorText.TranslationId = 4438;
				return false;
			}

			if (!WizardPageValidations.IsPasswordParamsValid(this, true))
				return false;

			// Formatting is not an error: an information message is set, and the base result,
			// again without reset, decides.
			if (IsFormatting)
			{
				ErrorText.TranslationId = 6167;
				ErrorMessageImage = MessageBoxImage.Information;
				return base.CanMoveToNextPage(false, notifyLinkedModel);
			}

			return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
		}

		/// <summary>
		/// Copies the four space figures into the linked page before the base update; the linked
		/// model must be a WriteDataProjectVM or the cast throws.
		/// </summary>
		protected override void SetDiscInfoStatus()
		{
			((WriteDataProjectVM)LinkedViewModelVM).UsedSpace = UsedSpace;
			((WriteDataProjectVM)LinkedViewModelVM).FreeSpace = FreeSpace;
			((WriteDataProjectVM)LinkedViewModelVM).MaxSpace = MaxSpace;
			((WriteDataProjectVM)LinkedViewModelVM).PlannedSpace = PlannedSpace;
			base.SetDiscInfoStatus();
		}

		public override void SetInitialValues()
		{
			base.SetInitialValues();
			Password = PasswordConfirm = "";
			this.FileSystem = HDDFS.NTFS;
		}

		protected override void LoadFieldStates()
		{
			base.LoadFieldStates();
			this.FileSystem = saved_FileSystem;
			Password = PasswordConfirm = "";
		}

		public override void SaveFieldStates()
		{
			base.SaveFieldStates();
			saved_FileSystem = this.FileSystem;
		}

		/// <summary>
		/// Adjusts PlannedSpace by size: owerwrite replaces it, otherwise add picks plus or minus;
		/// e.g. PlannedSpace 500, add false, size 200 gives 300. No clamping is applied.
		/// </summary>
		public void ChangeProgress(bool add, long size, bool owerwrite = false)
		{
			if (owerwrite)
				PlannedSpace = size;
			else if (add)
				PlannedSpace = PlannedSpace + size;
			else
				PlannedSpace = PlannedSpace - size;
			// Refreshes the used-space bindings and the Next state after the change.
			OnPropertyChanged(nameof(UsedSpace));
			OnPropertyChanged(nameof(UsedSpaceStr));
			OnPropertyChanged(nameof(NextIsEnabled));
		}
	}
}

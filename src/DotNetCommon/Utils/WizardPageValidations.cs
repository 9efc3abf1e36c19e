/*
 * Checks wizard page input before the wizard goes on. Each method checks one group of settings on
 * a page view model. At the first failing check it usually writes a translation id into ErrorText
 * (sometimes also ErrorDescription), sets the message box icon and returns false. When all checks
 * pass it returns true and leaves the error fields alone. Checks run in order, so only the first
 * problem is reported. Some methods build on others: the TrueCrypt password check calls
 * IsPasswordParamsValid, both disc checks start with IsSourceDeviceValid, and IsVHDSizeValid ends
 * with the free-space check.
 */
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace DotNetCommon.Utils
{
	public static class WizardPageValidations
	{
		#region Validation Methods

		/// <summary>
		/// The pattern uses `*`, so it also matches an empty string. That is why the load segment
		/// is checked for empty separately.
		/// </summary>
		private static readonly Regex HexRegex = new Regex(@"^[A-Fa-f0-9]*$");

		public static bool IsBootableParamsValid<T>(T page) where T : DTWizardPageBaseVM, IBootableControls
		{
			// When the bootable option is off, none of the boot fields are checked.
			if (!page.IsBootable)
				return true;
			// SectorsCount is formatted with the invariant culture, so the digit check does not
			// depend on the user's locale.
			if (!Validators.NumericRegex.Match(page.SectorsCount.ToString(System.Globalization.CultureInfo.InvariantCulture)).Success)
			{
				page.ErrorText.TranslationId = 8502;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			// The sector count may be at most 65535. For example, 70000 gives error 8883, with
			// 65535 as the format argument for the message.
			if (Convert.ToInt64(page.SectorsCount) > ushort.MaxValue)
			{
				page.ErrorText.TranslationId = 8883;
				page.ErrorText.FormatString = ushort.MaxValue.ToString();
				return false;
			}
			if (string.IsNullOrEmpty(page.LoadSegment) || !HexRegex.Match(page.LoadSegment).Success)
			{
				page.ErrorText.TranslationId = 8507;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Passing false for the last argument lets an empty password through. It then passes only
		/// if the confirmation is also empty.
		/// </summary>
		public static bool IsPasswordParamsValid<T>(T page, bool checkPasswordForNullAndAmpty = true) where T : DTWizardPageBaseVM, IPasswordSetModel
		{
			if (!page.IsSetPasswordChecked)
				return true;
			if (checkPasswordForNullAndAmpty && string.IsNullOrEmpty(page.Password))
			{
				page.ErrorText.TranslationId = 4706;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			// Plain string equality is used, so the comparison is case-sensitive and a null
			// password never equals an empty confirmation.
			if (page.Password != page.PasswordConfirm)
			{
				page.ErrorText.TranslationId = 4201;
				page.ErrorMessageImage = MessageBoxImage.Error;
				return false;
			}
			return true;
		}

		public static bool IsProfileValid<T>(T page, Type prefType) where T : DTWizardPageBaseVM
		{
			// Both profile checks apply only when UseProfile is set. A missing path is reported
			// before missing preferences.
			if (page.Wizard.UseProfile && string.IsNullOrEmpty(page.Wizard.ProfilePath))
			{
				page.ErrorMessageImage = MessageBoxImage.Asterisk;
				page.ErrorText.TranslationId = 6669;
				page.ErrorDescription.TranslationId = 6670;
				return false;
			}
			// The profile path is set, but the loaded preferences hold nothing for the requested
			// type.
			if (page.Wizard.UseProfile && page.Wizard.Preferences.GetPreferences(prefType) == null)
			{
				page.ErrorMessageImage = MessageBoxImage.Asterisk;
				page.ErrorText.TranslationId = 6668;
				page.ErrorDescription.TranslationId = 6671;
				return false;
			}
			return true;
		}

		public static bool IsPasswordParamsTCValid<T>(T page) where T : CreateTrueCryptVM, IPasswordSetModel
        {
			// The empty-password check is skipped when at least one key file is listed, so key
			// files alone can stand in for a password.
			return IsPasswordParamsValid<T>(page, !page.KeyFilesItemsCollection.Any());
		}

		public static bool IsSplitParamsValid<T>(T page) where T : DTWizardPageBaseVM, ISplitFileControls
		{
			// The limit of 100 applies only when splitting is switched on.
			if (page.IsSplitFileChecked && page.SplitSize < 100)
			{
				page.ErrorText.TranslationId = 4442;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			return true;
		}

		public static bool IsClearSectorsParamsValid<T>(T page) where T : DTWizardPageBaseVM, IClearSectorsControls
		{
			return true;
		}

		public static bool IsPathParamsValid<T>(T page) where T : DTWizardPageBaseVM, IBrowseImageFileModel
		{
			// A path of only whitespace counts as empty.
			if (page.ImagePath == null || page.ImagePath.Trim() == "")
			{
				page.ErrorText.TranslationId = 8511;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			// Any non-zero result from the path validator is reported as the same error, 8511.
			if (Validators.ValidateDestinationImagePath(page.ImagePath) != 0)
			{
				page.ErrorText.TranslationId = 8511;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			return true;
		}

		public static bool IsPathParamsForExistingImageValid<T>(T page) where T : DTWizardPageBaseVM, IBrowseImageFileModel
		{
			if (page.ImagePath == null || page.ImagePath.Trim() == "")
			{
				page.ErrorText.TranslationId = 8725;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			// The validator's non-zero return value is itself the translation id that is shown.
			int resourceID = Validators.ValidateExistingImagePath(page.ImagePath);
			if (resourceID != 0)
			{
				page.ErrorText.TranslationId = resourceID;
				page.ErrorDescription.TranslationId = 8728;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			return true;
		}

		public static bool IsFileSaveAlowedSpaceValidation<T>(T page, long bytesToSave) where T : DTWizardPageBaseVM, IBrowseImageFileModel
		{
			// The FAT32 size limit is checked first, and any error there gets the Error icon. Free
			// space on the partition is checked only after that passes.
			int Ret = Validators.ValidateFat32DestinationImageSize(page.ImagePath, bytesToSave);
			if (Ret != 0)
			{
				page.ErrorText.TranslationId = Ret;
				page.ErrorMessageImage = MessageBoxImage.Error;
				return false;
			}
			else
			{
				Ret = Validators.ValidateDestinationPartitionAvailiableSpace(page.ImagePath, bytesToSave);
				if (Ret != 0)
				{
					page.ErrorText.TranslationId = Ret;
					page.ErrorDescription.TranslationId = 8730;
					page.ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}
			}
			return true;
		}

		public static bool IsDirectoryPathParamsValidAndExists<T>(T page, bool readOnly, string path) where T : DTWizardPageBaseVM
		{
			try
			{
				// A full path of 247 characters or more is rejected before anything else.
				// GetFullPath can throw on bad input, and the catches at the end handle that.
				if (Path.GetFullPath(path).Length >= 247)
				{
					page.ErrorText.TranslationId = 6558;
					page.ErrorDescription.TranslationId = 6275;
					page.ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}
				FileInfo fi = new FileInfo(path);
				// A path of only one character throws here, and the outer catch reports it as
				// 8503.
				if (path[0] == '\\' && path[1] == '\\')
				{
					//Check if the network is available
					try
					{
						// For a network path, existence alone decides the result. The read or
						// write probe below is never reached.
						DirectoryInfo di = new DirectoryInfo(path);
						if (di.Exists)
							return true;
						page.ErrorText.TranslationId = 4650;
						page.ErrorMessageImage = MessageBoxImage.Warning;
						return false;
					}
					catch (Exception)
					{
						page.ErrorText.TranslationId = 4650;
						page.ErrorMessageImage = MessageBoxImage.Warning;
						return false;
					}
				}
				//if 1st character is not A,B,C,D... or :\ or the root does not exists return error
				if (!Path.IsPathRooted(path) || !path.Contains(@":\") || (fi.Directory != null && !fi.Directory.Root.Exists))
				{
					page.ErrorText.TranslationId = 8503;
					page.ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}
				try
				{
					DirectoryInfo di = new DirectoryInfo(path);
					if (!di.Exists)
					{
						page.ErrorText.TranslationId = 6095;
						page.ErrorMessageImage = MessageBoxImage.Warning;
						return false;
					}
					try
					{
						// In read-only mode, listing files and folders proves the directory can be
						// read.
						if (readOnly)
						{
							di.GetFiles();
							di.GetDirectories();
						}
						else
						{
							//try to create tmp file
							using (File.Create(Path.Combine(path, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
							{ }
						}
					}
					catch
					{
						// Any failure while probing is reported as an access problem, not as a
						// missing directory.
						page.ErrorText.TranslationId = 6274;
						page.ErrorDescription.TranslationId = 6275;
						page.ErrorMessageImage = MessageBoxImage.Warning;
						return false;
					}
				}
				catch (Exception)
				{
					page.ErrorText.TranslationId = 6095;
					page.ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}
			}
			catch (PathTooLongException)
			{
				page.ErrorText.TranslationId = 6558;
				page.ErrorDescription.TranslationId = 6275;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			catch (Exception)
			{
				page.ErrorText.TranslationId = 8503;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs the same path-shape checks as IsDirectoryPathParamsValidAndExists, but does not
		/// check that a local directory exists or can be reached. A missing folder passes as long
		/// as its drive root exists.
		/// </summary>
		public static bool IsDirectoryPathParamsValid<T>(T page, bool readOnly, string path) where T : DTWizardPageBaseVM
		{
			try
			{
				if (Path.GetFullPath(path).Length >= 247)
				{
					page.ErrorText.TranslationId = 6558;
					page.ErrorDescription.TranslationId = 6275;
					page.ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}
				FileInfo fi = new FileInfo(path);
				if (path[0] == '\\' && path[1] == '\\')
				{
					//Check if the network is available
					try
					{
						DirectoryInfo di = new DirectoryInfo(path);
						if (di.Exists)
							return true;
						else
						{
							page.ErrorText.TranslationId = 4650;
							page.ErrorMessageImage = MessageBoxImage.Warning;
							return false;
						}
					}
					catch (Exception)
					{
						page.ErrorText.TranslationId = 4650;
						page.ErrorMessageImage = MessageBoxImage.Warning;
						return false;
					}
				}
				//if 1st character is not A,B,C,D... or :\ or the root does not exists return error
				if ((!System.IO.Path.IsPathRooted(path)) || !(path.Contains(@":\")) || (fi.Directory != null && !fi.Directory.Root.Exists))
				{
					page.ErrorText.TranslationId = 8503;
					page.ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}
			}
			catch (PathTooLongException)
			{
				page.ErrorText.TranslationId = 6558;
				page.ErrorDescription.TranslationId = 6275;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			catch (Exception)
			{
				page.ErrorText.TranslationId = 8503;
				page.ErrorMessageImage = MessageBoxImage.Warning;
				return false;
			}
			return true;
		}

		public static bool IsSourceDeviceValid<T>(T page) where T : DeviceInfo
		{
			// While the device list is refreshing, an information message is shown instead of an
			// error.
			if (page.IsRefreshing)
			{
				page.ErrorText.TranslationId = 5238;
				page.ErrorMessageImage = MessageBoxImage.Information;
				return false;
			}
			// If no device entry is selected, the method returns false without setting any error
			// text.
			if (page.CurrentPhysicalDevice == null)
				return false;
			if (page.CurrentPhysicalDevice.Value == null)
			{
				page.ErrorText.TranslationId = 8324;
				page.ErrorMessageImage = MessageBoxImage.Error;
				return false;
			}
			return true;
		}

		public static bool IsBurnToDiscValid<T>(T page) where T : DeviceInfo
		{
			if (!IsSourceDeviceValid<T>(page))
				return false;
			// Both dtNO_MEDIA and a raw 0 are treated as "no usable disc".
			if (page.CurrentDiskType == EngineLib.DiskType.dtNO_MEDIA || page.CurrentDiskType == 0)
			{
				if (page.CurrentPhysicalDevice.Value != null)
				{
					// The erase wizard gets message 8989. Every other wizard type gets 8719.
					if (page.Wizard.WizardType == DotNetCommon.ViewModel.Wizards.Base.ProjectType.EraseDisc)
					{
						page.ErrorText.TranslationId = 8989;
					}
					else
					{
						page.ErrorText.TranslationId = 8719;
					}
					page.ErrorMessageImage = MessageBoxImage.Warning;
				}
				else
				{
					page.ErrorText.TranslationId = 0;
				}
				return false;
			}
			return true;
		}

		public static bool IsSourceDiscValid<T>(T page) where T : DeviceInfo
		{
			if (!IsSourceDeviceValid<T>(page))
				return false;
			if (page.CurrentDiskType == EngineLib.DiskType.dtNO_MEDIA ||
				page.CurrentDiskType == 0)
			{
				if (page.CurrentPhysicalDevice.Value != null)
				{
					page.ErrorText.TranslationId = 8720;
					page.ErrorMessageImage = MessageBoxImage.Warning;
				}
				else
				{
					page.ErrorText.TranslationId = 0;
				}
				return false;
			}
			return true;
		}

		public static bool IsVHDSizeValid<T>(T page, bool isFixed) where T : DTWizardPageBaseVM, ISizeSelectionControls, IBrowseImageFileModel
		{
			// Bytes are Size times 1024 raised to the numeric value of SizeMeasurement. The result
			// must be from 64 MiB to 2 TiB, with both ends allowed. For example, with an exponent
			// of 2, a Size of 32 is 32 MiB, which is too small and gives 8505.
			if ((page.Size * Math.Pow(1024, (int)page.SizeMeasurement)) < (64 * (Math.Pow(1024, 2))) ||
				 page.Size * Math.Pow(1024, (int)page.SizeMeasurement) > (2 * Math.Pow(1024, 4)))
			{
				page.ErrorMessageImage = MessageBoxImage.Error;
				page.ErrorText.TranslationId = 8505;
				return false;
			}
			else if (isFixed && !IsFileSaveAlowedSpaceValidation<T>
					 (page, (long)(page.Size * Math.Pow(1024, (int)page.SizeMeasurement))))
				return false;

			return true;
		}
		#endregion Validation Methods
	}
}

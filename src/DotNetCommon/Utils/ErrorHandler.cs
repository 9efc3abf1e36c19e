/*
 * Turns integer error codes into localized error dialogs. ProcessError picks one or two localized
 * string ids for each code, sometimes adding a device type or the raw code. It stores the text in
 * the shared _errorMessage field and calls ShowErrorDialog, which hands a message box call to the
 * main dispatcher helper under one common title. The success code shows nothing. Code 8208 builds
 * its own dialog with a different title and does not touch the field. Codes with no case fall to a
 * generic message that ends with the numeric code.
 */
using System;
using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DotNetCommon.Utils
{
    public static class ErrorHandler
    {
        /// <summary>
        /// Holds the text for the next dialog. Each branch writes it before ShowErrorDialog reads
        /// it, so the assignment must come first. The field keeps the last message after the dialog
        /// is gone.
        /// </summary>
        private static string _errorMessage;

        /// <summary>
        /// Switches on errorCode, and each branch other than the success code requests exactly one
        /// message box. Message ids here are looked up with the second argument true, while the
        /// title in ShowErrorDialog uses the one-argument overload.
        /// </summary>
        public static void ProcessError(int errorCode)
        {
            switch (errorCode)
            {
                // Success is silent: no message is built and no dialog is requested.
                case ErrorCodes.VIRTUAL_SCSI_SUCCESS:			// SPTDIOCTL_GoodStatus
                    break;
                case 5:			// SPTDIOCTL_BadSenseKey
                    {
                        _errorMessage = DTLocalization.GetString(4745, true);
                        ShowErrorDialog();
                        break;
                    }
                case ErrorCodes.VIRTUAL_SCSI_ALREADY_EXISTS:		// SPTDIOCTL_FileExists
                    {
                        _errorMessage = DTLocalization.GetString(8457, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8207:		// SPTDIOCTL_MountDiscImageFailed
                    {
                        _errorMessage = DTLocalization.GetString(6574, true);
                        ShowErrorDialog();
                        break;
                    }
                // This branch calls DTMessageBox directly with its own title id 6575 instead of
                // going through ShowErrorDialog, so _errorMessage keeps whatever value it had
                // before.
                case 8208:		// Emulation has been stopped
                    {
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            DTMessageBox.Show(DTLocalization.GetString(9207, true), DTLocalization.GetString(6575, true), MessageBoxButton.OK, MessageBoxImage.Hand);
                        }, true);

                        break;
                    }
                case 1785:		// SPTDIOCTL_SuppliedLicensedNotValid
                    {
                        _errorMessage = DTLocalization.GetString(8456, true);
                        ShowErrorDialog();
                        break;
                    }
                // Code 55 and code 8 further down map to the same string id 4909, so both show
                // identical text.
                case 55:		// SPTDIOCTL_WriteFailed
                    {
                        _errorMessage = DTLocalization.GetString(4909, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8194:		// SPTDIOCTL_InitializeFailed
                    {
                        _errorMessage = DTLocalization.GetString(4455, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8203:		// SPTDIOCTL_CreateVirtualDeviceFailed
                    {
                        _errorMessage = DTLocalization.GetString(1201, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8204:		// SPTDIOCTL_NeedAddVirtualDevice
                    {
                        _errorMessage = DTLocalization.GetString(4771, true);
                        ShowErrorDialog();
                        break;
                    }
                // The four device-limit codes share one body, and the ifs below choose the label
                // that fills the placeholder.
                case ErrorCodes.VIRTUAL_SCSI_MAX_SCSI_DEVICE_ADDED:
                case ErrorCodes.VIRTUAL_SCSI_MAX_IDE_DEVICE_ADDED:
                case ErrorCodes.VIRTUAL_SCSI_MAX_DT_DEVICE_ADDED:
                case ErrorCodes.VIRTUAL_SCSI_MAX_HDD_DEVICE_ADDED:
                    {
                        // Starts empty, but because only these four case labels reach this body,
                        // exactly one of the ifs assigns it. Example:
                        // VIRTUAL_SCSI_MAX_IDE_DEVICE_ADDED sets IDE, so the message becomes
                        // string 4897, a newline, then string 8782 with every literal {0} replaced
                        // by IDE.
                        string vdType = "";
                        if (errorCode == ErrorCodes.VIRTUAL_SCSI_MAX_SCSI_DEVICE_ADDED)
                        {
                            vdType = "SCSI";
                        }
                        if (errorCode == ErrorCodes.VIRTUAL_SCSI_MAX_IDE_DEVICE_ADDED)
                        {
                            vdType = "IDE";
                        }
                        if (errorCode == ErrorCodes.VIRTUAL_SCSI_MAX_DT_DEVICE_ADDED)
                        {
                            vdType = "DT";
                        }
                        if (errorCode == ErrorCodes.VIRTUAL_SCSI_MAX_HDD_DEVICE_ADDED)
                        {
                            vdType = "HDD";
                        }
                        // Replace substitutes only the literal text {0} rather than using
                        // string.Format, so any other braces in the localized text are left as
                        // they are.
                        _errorMessage = DTLocalization.GetString(4897, true) + "\n" + DTLocalization.GetString(8782, true).Replace("{0}", vdType);
                        ShowErrorDialog();
                        break;				// SPTDIOCTL_DeviceBusy
                    }
                case 2404:		// SPTDIOCTL_PosibleDriverNotLoaded
                    {
                        _errorMessage = DTLocalization.GetString(4898, true);
                        ShowErrorDialog();
                        break;
                    }
                case ErrorCodes.VIRTUAL_SCSI_GEN_FAILURE:		// SPTDIOCTL_DeviceNotFunctional
                    {
                        _errorMessage = DTLocalization.GetString(4376, true);
                        ShowErrorDialog();
                        break;
                    }
                // Shares string id 64050 with the VIRTUAL_SCSI_ERROR_REBOOT_REQUIRED case below.
                case 8196:      // SPTDIOCTL_IsoCreatingFailed
                    {
                        _errorMessage = DTLocalization.GetString(64050, true);
                        ShowErrorDialog();
                        break;
                    }
                case ErrorCodes.VIRTUAL_SCSI_FILE_NOT_FOUND:			// File not found.
                    {
                        _errorMessage = DTLocalization.GetString(1001, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8205:		// SPTDIOCTL_DiscImageNotFound
                    {
                        _errorMessage = DTLocalization.GetString(6186, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8206:		// SPTDIOCTL_VDMountimgFailed
                    {
                        _errorMessage = DTLocalization.GetString(6526, true);
                        ShowErrorDialog();
                        break;
                    }
                // Joins two localized strings with a newline so the dialog shows them on separate
                // lines.
                case ErrorCodes.VIRTUAL_SCSI_ERROR_LOGON_FAILURE: 		// ERROR_BAD_USERNAME_OR_PASSWORD
                    {
                        _errorMessage = DTLocalization.GetString(4743, true) + "\n" + DTLocalization.GetString(4603, true);
                        ShowErrorDialog();
                        break;
                    }
                case ErrorCodes.VIRTUAL_SCSI_IO_TIMEOUT:		// Semaphore timeout
                    {
                        _errorMessage = DTLocalization.GetString(4746, true);
                        ShowErrorDialog();
                        break;
                    }
                case ErrorCodes.VIRTUAL_SCSI_ERROR_REBOOT_REQUIRED:		// Restart Required (privileged process).
                    {
                        _errorMessage = DTLocalization.GetString(64050, true);
                        ShowErrorDialog();
                        break;
                    }
                case ErrorCodes.VIRTUAL_SCSI_SHARING_VIOLATION:		// The process cannot access the file because it is being used by another process.
                    {
                        _errorMessage = DTLocalization.GetString(4919, true);
                        ShowErrorDialog();
                        break;
                    }
                // Here the code number 1515 is also used as a string id, joined after id 64003
                // with a single space.
                case 1515:		// The network location cannot be reached. For information about network troubleshooting, see Windows Help.
                    {
                        _errorMessage = DTLocalization.GetString(64003, true) + " " + DTLocalization.GetString(1515, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8202:      // SPTDIOCTL_UnsupportedIsoVersionNumber
                    {
                        _errorMessage = DTLocalization.GetString(9088, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8:
                    {
                        _errorMessage = DTLocalization.GetString(4909, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8197:
                    {
                        _errorMessage = DTLocalization.GetString(4688, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8210:
                    {
                        _errorMessage = DTLocalization.GetString(64593, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8211:
                    {
                        _errorMessage = DTLocalization.GetString(64594, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8212:
                    {
                        _errorMessage = DTLocalization.GetString(64595, true);
                        ShowErrorDialog();
                        break;
                    }
                case 8213:
                    {
                        _errorMessage = DTLocalization.GetString(4962, true);
                        ShowErrorDialog();
                        break;
                    }
                // Any code without a case lands here, including ErrorCodes constants not listed
                // above. The code is appended in decimal after a space, so an unmatched code n
                // yields the text of id 4579, a space and n.
                default:        // Unexpected Error
                    {
                        _errorMessage = DTLocalization.GetString(4579, true) + " " + errorCode;
                        ShowErrorDialog();
                        break;
                    }
            }
        }

        /// <summary>
        /// Passes the message box call to ThreadHelper.ExecuteInMainDispatcher with the flag true,
        /// the same way the 8208 branch does. The lambda reads the static _errorMessage when it
        /// runs, not when it is created, so callers must assign the field before calling this
        /// method.
        /// </summary>
        private static void ShowErrorDialog()
        {
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                // Every message routed through here gets title id 5015, an OK button and the Hand
                // icon.
                DTMessageBox.Show(_errorMessage, DTLocalization.GetString(5015), MessageBoxButton.OK, MessageBoxImage.Hand);
            }, true);
        }
    }
}

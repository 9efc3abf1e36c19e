/*
 * Decides for each existing file whether to replace or leave it, by showing a replace dialog over
 * the owner window. An "all" answer is remembered so later calls return it without asking. The
 * constructor can preset a silent leave-all answer, and GetHWND hands callers the owner's native
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using DotNetCommon.View.SecondaryWindows;
using EngineLib;


namespace DotNetCommon.ViewModel.Wizards.Pages
{
	internal class CReplaceOptions : EngineLib.IReplaceItemEvents
	{
		private IntPtr m_wnd;
		private Window _owner;
		private bool applyActionToAllFiles = true;
		/// <summary>
		/// -1 means no remembered answer. Any other value is returned directly for every later file
		/// while applyActionToAllFiles stays true.
		/// </summary>
		private int memorizedResult = -1;

		public CReplaceOptions(Window owner, bool silentLeaveAll = false)
		{
			_owner = owner;
			// The handle is read once here; if the owner has no native window yet,
			// WindowInteropHelper gives zero.
			m_wnd = new WindowInteropHelper(_owner).Handle;


			if (silentLeaveAll)
			{
				applyActionToAllFiles = true;
				memorizedResult = (int)enumFileExistsAction.feaLeave;
			}
		}

		public int NeedReplaceFile(string bsFileName)
		{
			if (applyActionToAllFiles && (memorizedResult != -1))
				return memorizedResult;

			bsFileName = "'" + bsFileName + "'";

			switch (AddReplaceDialog.Show(_owner, bsFileName, false, applyActionToAllFiles))
			{
				case AddReplaceResult.ReplaceAll:
					applyActionToAllFiles = true;
					memorizedResult = (int)enumFileExistsAction.feaReplace;
					return memorizedResult;

				case AddReplaceResult.Replace:
					applyActionToAllFiles = false;
					return (int)enumFileExistsAction.feaReplace;

				// Closing the dialog without a choice counts as leave-all for this and later
				// files.
				case AddReplaceResult.LeaveAll:
				case AddReplaceResult.None:
					applyActionToAllFiles = true;
					memorizedResult = (int)enumFileExistsAction.feaLeave;
					return memorizedResult;

				case AddReplaceResult.Leave:
					applyActionToAllFiles = false;
					return (int)enumFileExistsAction.feaLeave;
				case AddReplaceResult.Cancelled:
					// Cancelling throws instead of returning, so no action is chosen for the file.
					throw new COMException("", 1);

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		public void GetHWND(out IntPtr phWnd)
		{
			phWnd = m_wnd;
		}

		public void SetHWND(IntPtr hWnd)
		{
		}
	}
}

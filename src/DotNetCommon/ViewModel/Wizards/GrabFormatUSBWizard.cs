/*
 * Drives a two-page wizard that either copies a USB drive into an image file or repartitions and
 * formats it, depending on the choice made on the settings page. When the progress page is entered
 * through Next, the chosen operation runs on a new background thread, and every UI change is
 * marshalled through the main dispatcher. IsGrab is latched from the settings page when the run
 * starts. After a successful grab, the wizard-finished event may add or update an image catalog
 * entry for the image path held on the settings page.
 */
using System;
using System.Windows;
using JalraLia.NET.Common;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;

namespace DotNetCommon.ViewModel.Wizards
{
	public class GrabFormatUSBWizard : DTWizardBase
	{
		/// <summary>
		/// Created in CreatePages. Holds the device, image path, drive label, file system and
		/// grab-or-format choice that both operations read.
		/// </summary>
		private GrabFormatUSBVM _usbModel;
		private ProgressPageVM _progressPageVM;
		/// <summary>
		/// Set only when an operation starts, so OnOperationFinished can skip catalog work after a
		/// format run.
		/// </summary>
		private bool _isGrabProccess;

		public bool IsGrab
		{
			get
			{
				return _isGrabProccess;
			}
			set
			{
				_isGrabProccess = value;
			}
		}

		public override string FeatureGUID
		{
			get
			{
				return "usb";
			}
		}

		public GrabFormatUSBWizard(DTWizardHostBase wizardModel)
			: base(wizardModel, ProjectType.GrabFormatUSB)
		{
			// The handler is added here and removed in Destroy, so it sees every finished operation;
			// OnOperationFinished ignores any project type other than GrabFormatUSB.
			EventAggregator.OnWizardOperationFinished += OnOperationFinished;
		}

		public override void Destroy()
		{
			base.Destroy();
			EventAggregator.OnWizardOperationFinished -= OnOperationFinished;
		}

		/// <summary>
		/// Acts only on a successful (result 0), uncancelled GrabFormatUSB run that was a grab and
		/// has "add to catalog" enabled; any other combination returns at once. It looks up a
		/// catalog item by file name and reuses its name, or otherwise adds a new item under a
		/// unique name derived from the path. It then points the item's image info at the path and
		/// validates it.
		/// </summary>
		public void OnOperationFinished(ProjectType type, bool isCanceling, int result)
		{
			if (type != ProjectType.GrabFormatUSB || !IsGrab || isCanceling || result != 0 || !_usbModel.IsAddToICEnabled)
			{
				return;
			}
			ITreeItems rootFolder;
			string imagePath = _usbModel.ImagePath;
			EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out rootFolder);
			IImageCatalog imageCatalog = EngineHelper.DaemonEngine.GetImageCatalog();
			ITreeItem icItem = null;
			rootFolder.FindItem(imagePath, FieldType.ftFileName, out icItem);
			string itemName;
			if (icItem == null)
			{
				itemName = EngineHelper.GetDesiredICNameFromPath(imagePath);
				// GetUniqueName may alter the name when the root folder already holds one with
				// that name; the result overwrites itemName.
				rootFolder.GetUniqueName(itemName, out itemName);
				imageCatalog.AddItem(ref icItem);
			}
			else
			{
				itemName = icItem.Name;
			}
			icItem.GetImageInfo(out IImageInfo objectInfo);
			objectInfo.Path = imagePath;
			objectInfo.Validate();
			icItem.Name = itemName;
		}

		/// <summary>
		/// Pages go in this order: base pages, then the settings page, then the progress page.
		/// OnShowPage recognises the progress page by comparing against _progressPageVM.
		/// </summary>
		protected override void CreatePages()
		{
			base.CreatePages();
			_usbModel = new GrabFormatUSBVM(this);
			pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateGrabFormatPage(), _usbModel));
			_progressPageVM = new ProgressPageVM(this);
			pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
		}

		public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
		{
			// Work starts only when the progress page is entered after Next was pressed; showing
			// it any other way just forwards to the base.
			if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
			{
				SaveFieldStates();
				// Installed before the thread starts, so progress reported by the admin operation
				// reaches this progress page.
				BaseApp.AdminOperationsDecider.CallbackInstance = new WriteUsbProgressCallbackHandler(ref _progressPageVM);
				IsGrab = _usbModel.IsGrab;
				if (_usbModel.IsGrab)
				{
					new System.Threading.Thread((System.Threading.ThreadStart)delegate
					{
						Grab();
					}).Start();
				}
				else
				{
					new System.Threading.Thread((System.Threading.ThreadStart)delegate
					{
						Format();
					}).Start();
				}
			}
			base.OnShowPage(newPageViewAndModelPair, oldPageViewAndModelPair);
		}

		/// <summary>
		/// Starts the admin service, then calls CreatePartition with GPT and BIOS while a wait
		/// dialog is shown, and logs a message chosen by the result code. It always ends by
		/// completing the progress page as a single stage at 100%. OnFinish receives 0 on success
		/// and 1 on any failure. For example, a service start failure skips partitioning and
		/// reports 1.
		/// </summary>
		private void Format()
		{
			System.Threading.Thread.Sleep(200);
			bool bCreatePartitionResult = true;
			ThreadHelper.ExecuteInMainDispatcher(delegate
			{
				if (!BaseApp.AdminOperationsDecider.StartWCFServiceManualy())
				{
					bCreatePartitionResult = false;
					_progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(8777), DateTime.Now.ToLongTimeString()));
					System.Threading.Thread.Sleep(200);
				}
			});
			if (bCreatePartitionResult)
			{
				string mainText = "";
				ThreadHelper.ExecuteInMainDispatcher(delegate
				{
					mainText = DTLocalization.GetString(6061);
					WaitDialog.ShowDialogStatic(mainText);
					_progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(6061), DateTime.Now.ToLongTimeString()));
				});
				System.Threading.Thread.Sleep(200);
				int createPartitionResult = BaseApp.AdminOperationsDecider.CreatePartition(_usbModel.CurrentPhysicalDevice.Value.DeviceName, _usbModel.CurrentPhysicalDevice.Value.Letter.ToString(), _usbModel.DriveLabel, isWindows: false, "GPT", "BIOS", _usbModel.FileSystem.ToString(), 0uL);
				ThreadHelper.ExecuteInMainDispatcher(delegate
				{
					// Code 0 is success, and codes 2 and 4 each log their own message. Any other
					// code logs a general failure unless the page is cancelling. For example, 2
					// logs message 8810, clears the flag, and the run finishes with 1.
					switch (createPartitionResult)
					{
					default:
						if (_progressPageVM.IsCancelling)
						{
							_progressPageVM.IsCancelling = true;
							bCreatePartitionResult = false;
						}
						else
						{
							_progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(6063), DateTime.Now.ToLongTimeString()));
							bCreatePartitionResult = false;
						}
						break;
					case 0:
						_progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(6062), DateTime.Now.ToLongTimeString()));
						break;
					case 2:
						_progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(8810), DateTime.Now.ToLongTimeString()));
						bCreatePartitionResult = false;
						break;
					case 4:
						_progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(8777), DateTime.Now.ToLongTimeString()));
						bCreatePartitionResult = false;
						break;
					}
				});
				// Closed only after the result has been handled on the dispatcher, so the log line
				// is added while the dialog is still shown.
				WaitDialog.TryCloseWaitDialog();
			}
			ThreadHelper.ExecuteInMainDispatcher(delegate
			{
				_progressPageVM.SetMaxStages(1);
				_progressPageVM.SetCurrentStage(1);
				_progressPageVM.OnSetProgress(100.0);
				_progressPageVM.OnFinish(!bCreatePartitionResult ? 1 : 0);
			});
		}

		/// <summary>
		/// Completes the progress page itself only when the admin service fails to start. After
		/// USBGrabImage is called, this method does not finish the page.
		/// </summary>
		private void Grab()
		{
			bool adminAccess = true;
			ThreadHelper.ExecuteInMainDispatcher(delegate
			{
				if (!BaseApp.AdminOperationsDecider.StartWCFServiceManualy())
				{
					adminAccess = false;
					_progressPageVM.LogTextItems.Add(new LogTextItem(DTLocalization.GetString(8777), DateTime.Now.ToLongTimeString()));
					System.Threading.Thread.Sleep(200);
				}
			});
			if (adminAccess)
			{
				// The path is made unique first, so an existing file at the chosen path is not
				// overwritten; the page keeps it, so the catalog entry points at the written image.
				_usbModel.ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(_usbModel.ImagePath);
				BaseApp.AdminOperationsDecider.USBGrabImage(_usbModel.CurrentPhysicalDevice.Value.Letter.ToString(), _usbModel.ImagePath, true);
			}
			else
			{
				_progressPageVM.OnSetProgress(100.0);
				_progressPageVM.OnFinish(1);
			}
		}
	}
}

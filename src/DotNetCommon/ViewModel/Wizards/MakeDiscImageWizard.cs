/*
 * Reads a disc from a physical drive into an image file through the engine's media manager. When
 * the progress page is entered through Next, it builds a fresh grab parameter object from the page
 * model, applying the advanced options only when they are enabled, and hands it to GrabImage with
 * the progress page as log handler. When the disc-image-finished event reports success, it adds or
 * updates an image catalog entry for the output file name read back from those same parameters.
 */
using System;
using JalraLia.NET.Common;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;

namespace DotNetCommon.ViewModel.Wizards
{
	public class MakeDiscImageWizard : DTWizardBase
	{
		private WizardPageViewAndModel GrabDiscPropertiesViewModelPair;

		private ProgressPageVM _progressPageVM;

		public MakeDiscImageVM MakeDiscImageVm;

		/// <summary>
		/// Null until the first grab starts, then replaced on each run; the finished handler reads
		/// the output file name from it.
		/// </summary>
		private IGrabParameters grabParameters;

		/// <summary>
		/// Forwards to the page model and keeps no state of its own.
		/// </summary>
		public bool AdvancedParamsPageShouldBeShown
		{
			get
			{
				return MakeDiscImageVm.AdvancedOptionsEnabled;
			}
			set
			{
				MakeDiscImageVm.AdvancedOptionsEnabled = value;
			}
		}

		/// <summary>
		/// Full unlock depends only on whether the "new-image" feature is activated.
		/// </summary>
		public override bool FullyUnlocked
		{
			get
			{
				return BaseApp.IsFeatureActivated("new-image");
			}
		}

		public MakeDiscImageWizard(DTWizardHostBase wizardModel)
			: base(wizardModel, ProjectType.GrabImage)
		{
			// The handler is removed in Destroy; it checks grabParameters, so events raised before
			// any grab has started are ignored.
			EventAggregator.OnMakeDiscImageFinished += EventAggregator_OnMakeDiscImageSucceded;
		}

		public override void Destroy()
		{
			base.Destroy();
			EventAggregator.OnMakeDiscImageFinished -= EventAggregator_OnMakeDiscImageSucceded;
		}

		protected override void CreatePages()
		{
			base.CreatePages();
			MakeDiscImageVm = new MakeDiscImageVM(this);
			pages.Add(GrabDiscPropertiesViewModelPair = new WizardPageViewAndModel(WizardViewFactory.CreateGrabDiscPage(), MakeDiscImageVm));
			_progressPageVM = new ProgressPageVM(this);
			pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
		}

		public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
		{
			if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
			{
				SaveFieldStates();
				IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
				// A new object is made for each run, so the finished handler sees the latest
				// output path.
				mediaManager.CreateGrabParameters(out grabParameters);
				grabParameters.SetDevice(MakeDiscImageVm.CurrentPhysicalDevice.Value);
				grabParameters.SetOutputFileName(MakeDiscImageVm.ImagePath);
				grabParameters.SetSpeed(MakeDiscImageVm.CurrentSpeed.Value);
				grabParameters.SetAsynchronous(1);
				grabParameters.SetLogHandler(_progressPageVM);
				// When advanced options are off, none of the setters below is called.
				if (MakeDiscImageVm.AdvancedOptionsEnabled)
				{
					grabParameters.SetDeleteImageOnError(MakeDiscImageVm.DeleteOnFailure);
					if (MakeDiscImageVm.CompressImageEnabled)
					{
						grabParameters.SetCompress(MakeDiscImageVm.CompressImage);
					}
					if (MakeDiscImageVm.IsSplitFileEnabled)
					{
						// The checkbox becomes 1 or 0 (checked gives 1), and SplitSize is cast to
						// int.
						grabParameters.SetSplitInfo(Convert.ToInt32(MakeDiscImageVm.IsSplitFileChecked), (int)MakeDiscImageVm.SplitSize);
					}
					// A password is set only when the box is both checked and enabled, so the flag
					// passed is always 1.
					if (MakeDiscImageVm.IsSetPasswordChecked && MakeDiscImageVm.IsSetPasswordEnabled)
					{
						grabParameters.SetPassword(Convert.ToInt32(MakeDiscImageVm.IsSetPasswordChecked), MakeDiscImageVm.Password);
					}
					// A disabled option passes 0 whatever value the page holds.
					int lockMedia = (MakeDiscImageVm.LockMediaEnabled ? MakeDiscImageVm.LockMedia : 0);
					int openDeviceExclusive = (MakeDiscImageVm.OpenDeviceExclusiveEnabled ? MakeDiscImageVm.OpenDeviceExclusive : 0);
					grabParameters.SetDeviceAdditionalOptions(lockMedia, openDeviceExclusive);
					if (MakeDiscImageVm.ProfilesEnabled)
					{
						// Called before CurrentImagingProfile is read, so the profile reflects the
						// page's current settings.
						MakeDiscImageVm.SetProfileParameters();
						grabParameters.SetProfile(MakeDiscImageVm.CurrentImagingProfile);
					}
				}
				mediaManager.GrabImage(grabParameters);
			}
			base.OnShowPage(newPageViewAndModelPair);
		}

		/// <summary>
		/// The Wizard argument is not checked. It needs a started grab, no cancel, result 0 and
		/// "add to catalog" enabled. An existing item found by file name keeps its name; otherwise
		/// a new item gets a unique name derived from the path.
		/// </summary>
		private void EventAggregator_OnMakeDiscImageSucceded(DTWizardBase Wizard, bool bCancelled, int result)
		{
			if (grabParameters != null && !bCancelled && result == 0 && MakeDiscImageVm.IsAddToICEnabled)
			{
				EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out ITreeItems rootFolder);
				IImageCatalog imageCatalog = EngineHelper.DaemonEngine.GetImageCatalog();
				grabParameters.GetOutputFileName(out string FileName);
				ITreeItem icItem = null;
				rootFolder.FindItem(FileName, FieldType.ftFileName, out icItem);
				string itemName;
				if (icItem == null)
				{
					itemName = EngineHelper.GetDesiredICNameFromPath(FileName);
					rootFolder.GetUniqueName(itemName, out itemName);
					imageCatalog.AddItem(ref icItem);
				}
				else
				{
					itemName = icItem.Name;
				}
				icItem.GetImageInfo(out IImageInfo objectInfo);
				objectInfo.Path = FileName;
				objectInfo.Validate();
				icItem.Name = itemName;
			}
		}
	}
}

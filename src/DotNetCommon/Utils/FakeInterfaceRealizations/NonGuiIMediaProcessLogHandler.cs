/*
 * Handles the engine's media-process log callbacks when there is no user interface. Progress,
 * message and stage callbacks do nothing, and queries answer with fixed values. Only OnFinish does
 * real work: it passes the engine's result code on to OnActionFinished subscribers, so a caller
 * can wait for completion by subscribing before starting the operation.
 */
using EngineLib;
using System;

namespace DotNetCommon.Utils.FakeInterfaceRealizations
{
	class NonGuiIMediaProcessLogHandler : IMediaProcessLogHandler
	{
		#region Event (for getting finish status)
		public delegate void ActionFinishedHandler(Int32 result);

		public event ActionFinishedHandler OnActionFinished;

		public void FireOnActionFinished(Int32 result)
		{
			// If nothing has subscribed yet, the finish result is dropped and cannot be raised
			// again later.
			if (OnActionFinished != null)
				OnActionFinished(result);
		}
		#endregion

		public void OnBurnMessage(String Message, TMediaProcessLogMessageType MessageType)
		{

		}

		public void OnSetProgress(double nPercent)
		{

		}

		public void OnSetBuferStatus(Int32 nPercent)
		{

		}

		public void OnMessageBox(String Message, Int32 MessageType)
		{
		}

		public void GetIsCanceled(out Int32 pbIsCanceled)
		{
			// Always reports 0 through the cancel flag, whatever the caller does.
			pbIsCanceled = 0;
		}

		public void OnFinish(Int32 hrResult)
		{
			FireOnActionFinished(hrResult);
		}

        public void SetMaxStages(int nMaxStages)
        {
            
        }

        public void SetCurrentStage(int nStage)
        {
            
        }

        public void GetMaxStages(out int pnMaxStages)
        {
            // Reports a single stage, and GetCurrentStage reports it as stage 1 of 1.
            pnMaxStages = 1;
        }

        public void GetCurrentStage(out int pnStage)
        {
            pnStage = 1;
        }

        public void OnMessageEdit(string Caption, string Label, out string Text, int TextSize, string ImageFile, int IsPassword, out int bRet)
		{
			// Edit prompts are answered at once with empty text and a result of 0, without asking
			// anyone.
			Text = "";
			bRet = 0;
		}
	}
}

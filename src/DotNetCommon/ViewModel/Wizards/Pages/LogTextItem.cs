/*
 * Holds a log message with its time string; ToString yields only the message text.
 */
namespace DotNetCommon.ViewModel.Wizards.Pages
{
	public class LogTextItem
	{
		public string logText { get; set; }
		public string time { get; set; }

		public LogTextItem(string _logText, string _time)
		{
			logText = _logText;
			time = _time;
		}

		public override string ToString()
		{
			return logText;
		}
	}
}

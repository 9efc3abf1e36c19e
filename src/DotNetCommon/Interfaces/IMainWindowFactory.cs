/*
 * One method that produces the BaseMainWindow for the application.
 */
namespace DotNetCommon.Interfaces {
	public interface IMainWindowFactory {
		BaseMainWindow CreateMainWindow();
	}
}

/*
 * One method that produces the BaseApp instance for the application.
 */
namespace DotNetCommon.Interfaces {
	public interface IMainAppFactory {
		BaseApp CreateMainApp();
	}
}

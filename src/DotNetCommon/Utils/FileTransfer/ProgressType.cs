/*
 * Two negative values, Device as -1 and AllTasks as -2.
 */
namespace DotNetCommon.Utils.FileTransfer {
	public enum ProgressType {
		Device = -1,
		AllTasks = -2
	}
}

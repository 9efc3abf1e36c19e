/*
 * Authorized-device callbacks carrying browse and transfer access levels as plain ints.
 */
namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferDevicePermissionsEvents {
		void OnAuthDeviceAdded(string devId, string devName, int browseAccessLevel, int transferAccessLevel);
		void OnAuthDeviceUpdated(string devId, string devName, int browseAccLevel, int transferAccLevel);
	}	
}

/*
 * Network device callbacks: removal by id, TNetworkDevice additions and finds, a not-found error,
 * and name, favorite and online updates.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferDeviceEvents {
		void OnDeviceRemoved(string id);
		void OnDeviceAdded(TNetworkDevice device);
		void OnDeviceFound(TNetworkDevice device);
		void OnDeviceNotFound(int err);
		void OnDeviceUpdated(string devId, string devName, bool isFavorite, bool isOnline);
	}	
}

/*
 * Two USB modes, Installation as 1 and WindowsToGo as 2.
 */
namespace DotNetCommon.Enums {
	public enum UsbType {
		Installation = 1,
		WindowsToGo = 2
	}
}

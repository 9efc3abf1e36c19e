/*
 * Lists four folder kinds with fixed values 0 through 3.
 */
namespace DotNetCommon.Enums {
	public enum CustomFolder {
		Images = 0,
		VHD = 1,
		TC = 2,
		VirtualBurner = 3
	}
}

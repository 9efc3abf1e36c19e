/*
 * Two kinds, Fixed as 0, which is the default, and Removable as 1.
 */
namespace DotNetCommon.Enums {
	public enum HDDType {
		Fixed = 0,
		Removable = 1
	}
}

/*
 * Two units, MB as 2 and GB as 3; ISizeSelectionControls holds one.
 */
namespace DotNetCommon.Enums {
	public enum SizeMeasurement {
		MB = 2,
		GB = 3
	}
}

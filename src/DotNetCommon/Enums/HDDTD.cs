/*
 * Two values, MBR as 1 and None as 2, with no zero member.
 */
namespace DotNetCommon.Enums {
	public enum HDDTD {
		MBR = 1,
		None = 2
	}
}

/*
 * Three file system choices, 1 to 3, as IDriveFormatting.FileSystem holds.
 */
namespace DotNetCommon.Enums {
	public enum HDDFS {
		NTFS = 1,
		exFAT = 2,
		FAT32 = 3
	}
}

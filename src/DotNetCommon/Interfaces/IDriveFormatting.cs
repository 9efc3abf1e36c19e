/*
 * Formatting settings: a read-only busy flag, a volume label and an HDDFS choice.
 */
using DotNetCommon.Enums;

namespace DotNetCommon.Interfaces {
	public interface IDriveFormatting {
		bool IsFormatting { get; }
		string DriveLabel { get; set; }
		HDDFS FileSystem { get; set; }
	}
}

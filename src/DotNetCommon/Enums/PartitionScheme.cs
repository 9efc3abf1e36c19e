/*
 * MBR or GPT, numbered from 1, so default(PartitionScheme) names no member.
 */
namespace DotNetCommon.Enums {
	public enum PartitionScheme {
		MBR = 1,
		GPT = 2
	}
}

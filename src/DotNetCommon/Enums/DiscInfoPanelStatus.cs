/*
 * Eight panel states, 0 to 7, held by IDeviceGraphicalInfo.InfoPanelStatus.
 */
namespace DotNetCommon.Enums {
	public enum DiscInfoPanelStatus {
		NoDisc = 0,
		UsedSpaceShow = 1,
		EmptyDiscShow = 2,
		FinalizedShow = 3,
		PlannedShow = 4,
		ExceededSpaceShow = 5,
		CustomShow = 6,
		UsedSpaceFinalize = 7
	}
}

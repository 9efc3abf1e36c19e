/*
 * Five schedule units, Minute through Month, with implicit values 0 to 4.
 */
namespace DotNetCommon.Enums {
	public enum ScheduleTimeUnits {
		Minute,
		Hour,
		Day,
		Week,
		Month
	}

}

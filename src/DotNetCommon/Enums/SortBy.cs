/*
 * Fourteen sort keys with implicit values 0 to 13; inserting one renumbers every later key.
 */
namespace DotNetCommon.Enums {
	public enum SortBy {
		Name,
		Size,
		nSize,
		Format,
		Path,
		ImagePath,
		State,
		LMT,
		Port,
		Status,
		Source,
		Destination,
		StartDateTime,
		Frequency
	}	
}

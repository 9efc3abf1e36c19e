// The numeric translation ids behind these names are not in the sources. The members are listed
// without them, so each one takes its position as its value until the real ids are filled in.
namespace DotNetCommon.Enums {
	/// <summary>
	/// Named translation ids of the USB device pages; callers cast a member to int.
	/// </summary>
	public enum StringId {
		PleaseInsert,
		WMIPleaseInsert,
		WMIPleaseInsertDesc,
		ErrFinAppended,
		SpaceWarning,
		Searching
	}
}

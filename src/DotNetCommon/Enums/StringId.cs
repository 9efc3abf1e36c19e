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

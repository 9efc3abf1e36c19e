namespace DotNetCommon.Enums {
	/// <summary>
	/// MDX is 0 and is therefore the default.
	/// </summary>
	public enum WritableImageType {
		MDX = 0, //MDS/MDX
		MDS = 1, //MDS/MDX
	}
}

namespace DotNetCommon.Enums {
	/// <summary>
	/// The values start at 1, so a zero value is not a named boot type.
	/// </summary>
	public enum BootType {
		/// <summary>
		/// MBR BIOS
		/// </summary>
		MBRBIOS = 1,
		/// <summary>
		/// MBR UEFI + BIOS
		/// </summary>
		MBRUEFIBIOS = 2,
		/// <summary>
		/// MBR UEFI
		/// </summary>
		MBRUEFI = 3,
		/// <summary>
		/// GPT UEFI
		/// </summary>
		GPTUEFI = 4
	}
}

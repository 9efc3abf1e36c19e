namespace DotNetCommon.Enums {
	/// <summary>
	/// Named translation ids for DTLocalization.GetString and Localizable.TranslationId; callers
	/// cast a member to int.
	/// </summary>
	public enum ResStringMessage {
		Error_Selected_Disc_Is_Full,
		LblError_Selected_Disc_Is_Full,
		Info_Selected_Disc_Is_Not_Audio_Ready,
		Error_Selected_Disc_Could_Not_Contain_Boot_File,
		Error_Selected_Disc_For_Audio_Must_Be_CD,
		Error_Selected_Disc_Must_Be_Erased,
		Warning_Selected_Disc_Will_Be_Erased,
		Edit_Mode,
		Edit_Mode_Description,
		Burn_Mode,
		Burn_Mode_Description,
		BrowseDialogFilterVHD,
		LblError_Label_Max_32_Characters_Allowed,
		Error_Label_Must_Be_Max_11_Characters_When_Using_Fat32_file_system
	}
}

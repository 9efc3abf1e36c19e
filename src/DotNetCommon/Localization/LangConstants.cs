namespace DotNetCommon.Localization
{
    /// <summary>
    /// Named translation ids for DTLocalization.GetString.
    /// </summary>
    public static class LangConstants
    {
        /// <summary>
        /// The ids, as int constants so they can be passed to GetString directly.
        /// </summary>
        public static class id
        {
            public const int ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ITEM = 0;
            public const int ID_START_WRITING_IMAGE_TO_USB_PROGRESS_ADMIN_ACCESS_ERROR = 1;
            public const int ID_START_WRITING_IMAGE_TO_USB_PROGRESS_POWER_OFF_REQUIRED = 2;
            public const int ID_CREATING_PARTITION = 3;
            public const int ID_CREATING_PARTITION_DONE = 4;
            public const int ID_CREATING_PARTITION_ERROR = 5;
            public const int ID_DELETE_GET_CONFIRM_MESSAGE = 6;
            public const int ID_PROGRESS_PAGE_BUTTON_CANCEL = 7;
        }
    }
}

namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// ILanguageManager Interface
    /// 
    /// This interface is defined as a localization manager.
    /// Provides access to string resources in current language.
    /// </summary>
    [
        ComImport,
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("A857AA74-512F-438B-9A54-16FF6F0FCD18")
    ]
    public interface ILanguageManager {
		/// <summary>
        /// Returns a string from the current .lng file.
        /// </summary>
        /// <param name="StrId">String Id.</param>
        /// <returns>Localized string.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetString(
                         [In]  Int32 StrId);

        /// <summary>
        /// Reinitializes the Language Manager after changing the localization file (*.lng).
        /// </summary>
        /// <returns>Localization file. lng file Id.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 Reinit();
    };
}

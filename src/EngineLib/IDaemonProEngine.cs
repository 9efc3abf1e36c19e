namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IDaemonProEngine Interface
    /// This interface is defined as extended DaemonProEngine interface
    /// </summary>
    [
        ComImport,
        Guid("9E3F4C8E-B40C-40F1-B5EA-82B8883B2192")
    ]
    public interface IDaemonProEngine {
		/// <summary>
        /// Get common instance information
        /// </summary>
        /// <return>TInstanceInfo</return>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020000)
        ]
        TInstanceInfo GetInstanceInfo();

        /// <summary>
        /// Check activation of DaemonProEngine
        /// </summary>
        /// <param name="checkType">Check params</param>
        /// <return>TCheckingResultInfo</return>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020002)
        ]
        void CheckActivation(
                        [In] TCheckType checkType,
                        out TCheckingResultInfo res);

        /// <summary>
        /// Activate DaemonProEngine
        /// </summary>
        /// <param name="LicenseType">License type</param>
        /// <param name="Serial">Activation key</param>
        /// <param name="email">Mail address where activation key was sent</param>
        /// <return>TCheckingResultInfo</return>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020003)
        ]
        void ActivateLicense(
                        [In] TLicenseType LicenseType,
                        [In, MarshalAs(UnmanagedType.BStr)] String Serial,
                        [In, MarshalAs(UnmanagedType.BStr)] String email,
                        out TCheckingResultInfo res);

        /// <summary>
        /// Get a reference to LanguageManager object
        /// </summary>
        /// <return>ILanguageManager</return>        
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020006)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]
        ILanguageManager GetLanguageManager();        

        
        /// <summary>
        /// Get a reference to <see cref="IDeviceManager">Device Manager</see> object.
        /// </summary>
        /// <returns><see cref="IDeviceManager">Device Manager</see></returns>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020007)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        IDeviceManager GetDeviceManager();

        /// <summary>
        /// Get a reference to <see cref="ISettings">Settings</see> object.
        /// </summary>
        /// <returns><see cref="ISettings">Settings</see></returns>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020009)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        ISettings GetSettings();

        
        /// <summary>
        /// Get a reference to <see cref="IMediaManager">MediaManager</see> object.
        /// </summary>
        /// <return><see cref="IMediaManager">Media Manager</see></return>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002000B)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        IMediaManager GetMediaManager();

        /// <summary>
        /// Get supported image formats.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002000C)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        ISupportedImages GetSupportedImages();

        /// <summary>
        /// Get supported audio formats.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002000D)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        ISupportedAudioFiles GetSupportedAudio();

        /// <summary>
        /// Get image file information.
        /// </summary>
        /// <param name="bsFileName">Image file name of full path.</param>
        /// <param name="ppImageInfo">Image file information.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002000E)
        ]        
        void GetImageInfo(
                          [In, MarshalAs(UnmanagedType.BStr)]  String bsFileName, 
                          [Out, MarshalAs(UnmanagedType.Interface)]  out IImageInfo ppImageInfo);

        /// <summary>
        /// Activates trial feature
        /// </summary>
        /// <param name="bsFeatureId">Feature id</param>
        /// <param name="res">Additional check info</param>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020013)
        ]
        void ActivateTrialFeature(
                        [In, MarshalAs(UnmanagedType.BStr)] String bsFeatureId,
                        out TCheckingResultInfo res);

        /// <summary>
        /// Creates file tree object
        /// </summary>
        /// <returns>ITree</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020014)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        ITree CreateFilesTree();

        /// <summary>
        /// Gets images catalog element
        /// </summary>
        /// <returns>IImageCatalog</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020015)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        IImageCatalog GetImageCatalog();

        /// <summary>
        /// Performs initialization
        /// </summary>
        /// <param name="hWnd">calling window handle</param>
        /// <param name="needAdmin">if <c>1</c> - administrative privileges are required else 0</param>
        /// <param name="rebootRequired">if <c>1</c> - system reboot is required else 0</param>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020017)
        ]
        void Initialization(
                        [In] IntPtr hWnd,
                        out int needAdmin,
                        out int rebootRequired);

        /// <summary>
        /// Returns the ICryptInfo object
        /// Can be used to access media analyzing features of the library
        /// </summary> 
        /// <param name="ppCryptInfo">ICryptInfo object</param>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020018)
        ]        
        void GetCryptInfo(
                          [Out, MarshalAs(UnmanagedType.Interface)]  out ICryptInfo ppCryptInfo);

        /// <summary>
        /// Check if static html offer page present
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x60020019)
        ]
        int IsHTMLOfferExist();

        /// <summary>
        /// Clear web offer cached document
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002001A)
        ]
        void ClearHTMLOffer();
        
        /// <summary>
        /// Get html offer document
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002001B)
        ]
        void GetHTMLOffer(
                        out THTMLOffer res);

        /// <summary>
        /// Defines that the file is an sfx image part.
        /// </summary>
        /// <param name="bsFileName">File name to check whether it is an sfx image part or not</param>
        /// <returns>Returns 1 if the file is an sfx image part or 0 if it is not.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002001C)
        ]
        int IsSplitImage(
                        [In, MarshalAs(UnmanagedType.BStr)] String bsFileName);

        /// <summary>
        /// Returns entity for autoplay functionalty implementation
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall),
            DispId(0x6002001D)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]        
        IDTAutoplayHandler GetAutoplayHandler();

    };
}

namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IGrabberProfile Interface
    /// This interface is defined as a profile of disk to image save.
    /// </summary>
    [
        ComImport,
        Guid("4642678A-FA4E-4886-9832-BF8745A29981"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IGrabberProfile {
        
        /// <summary>
        /// Gets a profile name.
        /// </summary>
        /// <returns>A profile name.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void GetName(
                     [MarshalAs(UnmanagedType.BStr)]  out  String pbsName);

        /// <summary>
        /// Gets a numeric profile's description.
        /// </summary>
        /// <returns>A profile's description Id.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void GetDescriptionId(
                              out  Int32 pDescriptionId);

        /// <summary>
        /// Gets grab parameters for a profile.
        /// </summary>
        /// <returns>A profile grab parameters.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void GetParams(
                       out  TProfileParams pParams);

        /// <summary>
        /// Sets grabbing parameters.
        /// </summary>
        /// <param name="Params">A profile grabbing params.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetParams(
                       [In]  TProfileParams Params);
    };
}

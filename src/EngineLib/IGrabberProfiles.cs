namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IGrabberProfiles Interface
    /// 
    /// This interface is defined as a collection of profiles used for disk to image save.
    /// </summary>
    [
        ComImport,
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("5B422B91-D690-4D78-9097-18A5466DC65E")
    ]
    public interface IGrabberProfiles {
        
        /// <summary>
        /// Reads profile information from internal settings.
       /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void RefreshInfo();

        /// <summary>
        /// Gets a number of profiles in the collection.
        /// </summary>
        /// <returns>Profiles collection size.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetCount();

        /// <summary>
        /// Gets a IGrabberProfile interface by its number.
        /// </summary>
        /// <param name="Index">A numeric value to access a <c>IGrabberProfile</c> object.</param>
        /// <returns><see cref="IGrabberProfile"/> object by index.</returns> 
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]
        IGrabberProfile GetItem(
                                [In]  Int32 Index);
    };
}

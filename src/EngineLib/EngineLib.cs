/*
 * Declares the managed view of a native COM engine: integer enums, a fixed-layout FeatureState
 * struct, and IUnknown-based interfaces for audio files and track lists, burn and conversion
 * parameters, encryption info and autoplay blocking. Every type carries a TypeIdentifier, so the
 * runtime treats it as the same type as any other declaration with the same scope and identifier.
 * Because the interfaces derive from IUnknown, each call goes through the vtable slot given by
 * member order, so members must not be reordered. A failing HRESULT surfaces as an exception
 * instead of a return code. Strings cross as BSTRs, which the marshaller converts and frees in
 * both directions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EngineLib 
{
	// Generated from definition Library 'EngineLib'

	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.BootableImageOS")]
	public enum BootableImageOS : int
	{
		/// <summary>
		/// Each enum crosses as a plain 32-bit integer, so the explicit values here must stay equal
		/// to the native ones.
		/// </summary>
		osWIN = 0,
		osWINTOGO = 1,
		osUbuntu = 2,
	}

	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.BurnType")]
	public enum BurnType : int
	{
		/// <summary>
		/// These two values are what IBurnParameters.SetBurnType accepts.
		/// </summary>
		btTAO = 0,
		btDAO = 1,
	}

	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.DiskFileSystemType")]
	public enum DiskFileSystemType : int
	{
		/// <summary>
		/// fsISO9660 is 0, so a default DiskFileSystemType means ISO 9660, not fsNone, which is 5.
		/// </summary>
		fsISO9660 = 0,
		fsISO9660Joliet = 1,
		fsUDF = 2,
		fsAudioCD = 3,
		fsVideoDVD = 4,
		fsNone = 5,
	}

	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.DiskType")]
	public enum DiskType : int
	{
		dtUNKNOWN = 0,
		dtCDROM = 1,
		dtCDR = 2,
		dtCDRW = 3,
		dtDVDROM = 4,
		dtDVDR = 5,
		dtDVDRAM = 6,
		dtDVDRWRO = 7,
		dtDVDRWSR = 8,
		dtDVDPLUSRW = 9,
		dtDDCDROM = 10,
		dtDDCDR = 11,
		dtDDCDRW = 12,
		dtDVDPLUSR = 13,
		/// <summary>
		/// dtNO_MEDIA sits at 14 among the media kinds, and families are not contiguous (dtDVDPLUSR
		/// 13, dtDVDPLUSR_DL 15, dtDVDR_DL 16), so classify by naming members rather than by
		/// numeric ranges.
		/// </summary>
		dtNO_MEDIA = 14,
		dtDVDPLUSR_DL = 15,
		dtDVDR_DL = 16,
		dtBDROM = 17,
		dtBDR = 18,
		dtBDRE = 19,
		dtHDDVDROM = 20,
		dtHDDVDR = 21,
		dtHDDVDRW = 22,
	}

	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.EraseDiskType")]
	public enum EraseDiskType : int
	{
		edQuick = 0,
		eqFull = 1,
	}

	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.FeatureLicenseStatus")]
	public enum FeatureLicenseStatus : int
	{
		/// <summary>
		/// Values start at 1, so a zeroed FeatureState holds a licenseStatus of 0 that matches no
		/// member.
		/// </summary>
		flsNotActivated = 1,
		flsTrail = 2,
		flsPaid = 3,
	}

	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.FieldType")]
	public enum FieldType : int
	{
		ftFileName = 0,
		ftLinkName = 1,
		ftGuid = 2,
		ftImageId = 3,
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.FeatureState")]
	public struct FeatureState
	{
		/// <summary>
		/// ByValArray places 64 UInt16 values inline as 128 bytes, so with the two 4-byte fields
		/// the native struct is 136 bytes; Pack = 4 adds no padding because every field is 2- or
		/// 4-byte aligned.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public UInt16[] pszFeatureId;
		public EngineLib.FeatureLicenseStatus licenseStatus;
		public Int32 TrialDaysLeft;
	}

	[ComImport, Guid("113FB72F-571C-42AE-9191-7917F2C63017"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	public interface IAudioFile
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678272)]
		void Open([In, MarshalAs(UnmanagedType.BStr)] string pFileName);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678274)]
		void Seek([In] Int64 nPos);

		/// <summary>
		/// pBuffer crosses as a raw pointer that the marshaller neither copies nor pins, so the
		/// caller must pass unmanaged or pinned memory with room for nBytes; the count comes back
		/// separately in pReaded.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678275)]
		void Read([In] IntPtr pBuffer, [In] uint nBytes, out uint pReaded);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678277)]
		void Close();
	}

	[ComImport, Guid("4C3AA838-9BCA-435F-B5B0-2C8D97A30A64"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioList
	{
		/// <summary>
		/// Counts come back through out parameters here, while IConvertCollection.GetCount returns
		/// its value directly; both forms still turn a failing HRESULT into an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678272)]
		void Count(out Int32 pnCount);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678273)]
		void DeleteAll();

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678274)]
		void DeleteItem([In] Int32 nIndex);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678275)]
		void AddFile([In, MarshalAs(UnmanagedType.BStr)] string bsTrackName, [In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In] Int64 nStartPos, [In] Int64 nSize);

		/// <summary>
		/// The bool has no MarshalAs, so in a COM interface it marshals as a 2-byte VARIANT_BOOL;
		/// because it is ref, it is sent in as well as read back and should be initialized first.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678277)]
		void IsFileSupported([MarshalAs(UnmanagedType.BStr)] string bsFileName, ref bool pvbSupported);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678279)]
		void SwapElements([In] Int32 nIndex1, [In] Int32 nIndex2);

		/// <summary>
		/// The out interface arrives as a runtime callable wrapper around the native IAudioFile, so
		/// its Open, Seek, Read and Close calls go through the same COM rules.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678281)]
		void CreateAudioFile([In, MarshalAs(UnmanagedType.BStr)] string fileName, [MarshalAs(UnmanagedType.Interface)] out EngineLib.IAudioFile ppAudioFile);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678282)]
		void InsertFile([In] Int32 nIndex, [In, MarshalAs(UnmanagedType.BStr)] string bsTrackName, [In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In] Int64 nStartPos, [In] Int64 nSize);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678283)]
		void GetItem([In] Int32 nIndex, [MarshalAs(UnmanagedType.BStr)] out string pbsTrackName, [MarshalAs(UnmanagedType.BStr)] out string pbsAuthor, [MarshalAs(UnmanagedType.BStr)] out string pbsFileName, out Int32 pnPause, out Int64 pnSize, out Int64 pnStartPos);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678284)]
		void GetFileSize([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, out Int64 pnSize);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678285)]
		void GetFileInfo([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [MarshalAs(UnmanagedType.BStr)] out string bsTitle, [MarshalAs(UnmanagedType.BStr)] out string bsAuthor);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678286)]
		void SetTitle([In] Int32 nIndex, [In, MarshalAs(UnmanagedType.BStr)] string bsTitle);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678287)]
		void SetAuthor([In] Int32 nIndex, [In, MarshalAs(UnmanagedType.BStr)] string bsAuthor);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610678288)]
		void SetPause([In] Int32 nIndex, [In] Int32 nPause);
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E80D58E9-8C36-43D9-A288-875642F0FE0F"), TypeIdentifier]
	public interface IBurnParameters
	{
		/// <summary>
		/// Every member here is a setter with no return value, but each HRESULT is still checked,
		/// so a rejected value throws at the call that set it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDevice([In, MarshalAs(UnmanagedType.Interface)] EngineLib.IPhysicalDevice pDevice);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetImageFileName([In, MarshalAs(UnmanagedType.BStr)] string bsImageFileName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetImagePassword([In, MarshalAs(UnmanagedType.BStr)] string bsPassword);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetWriteSpeed([In] TSpeed nSpeed);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetLogHandler([In, MarshalAs(UnmanagedType.Interface)] EngineLib.IMediaProcessLogHandler pVal);

		/// <summary>
		/// Flags such as bVerify cross as Int32 rather than bool, so no bool marshalling applies
		/// and the native side gets the integer exactly as passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetVerify([In] Int32 bVerify);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetFinalize([In] Int32 bFinalize);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDeleteSource([In] Int32 bDeleteSource);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetBurnType([In] EngineLib.BurnType BurnType);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetBurnRMPS([In] Int32 bBurnRMPSData);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetAsynchronous([In] Int32 bAsynch);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetEraseBeforeBurning([In] Int32 bEraseBefore);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetCDTextTitle([In, MarshalAs(UnmanagedType.BStr)] string bsCDTextTitle);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetCDTextPerformer([In, MarshalAs(UnmanagedType.BStr)] string bsCDTextPerformer);
	}

	[ComImport, Guid("41B28D70-CC8C-463B-98F7-49813AF66B51"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IConvertCollection
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetLogHandler([In, MarshalAs(UnmanagedType.Interface)] EngineLib.IMediaProcessLogHandler pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetAsynchronous([In] Int32 bAsynch);

		/// <summary>
		/// AddItem takes an IConvertParameters; GetCount and GetItem read the items back and return
		/// values directly because the runtime maps each return to the native out-retval parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddItem([In, MarshalAs(UnmanagedType.Interface)] EngineLib.IConvertParameters pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		Int32 GetCount();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EngineLib.IConvertParameters GetItem([In] Int32 Index);
	}

	[ComImport, TypeIdentifier, Guid("9BED3731-6F29-4349-9A1D-71CFDFC658D6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IConvertParameters
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetSourceImage([In, MarshalAs(UnmanagedType.BStr)] string sourceImagePath);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDestImagePath([In, MarshalAs(UnmanagedType.BStr)] string destImagePath);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDestImagePath([MarshalAs(UnmanagedType.BStr)] out string destImagePath);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDestPassword([In, MarshalAs(UnmanagedType.BStr)] string destPassword);

		/// <summary>
		/// Both bounds are unsigned 32-bit, so a negative int must be checked before casting, or it
		/// wraps; for example, -1 becomes 4294967295.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetClearRange([In] uint startClearRange, [In] uint endClearRange);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetSplitSize([In] uint splitSize);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetCompress([In] Int32 compress);

		/// <summary>
		/// SetICOptions and GetICOptions carry the same pair, an Int32 flag and a BSTR name, in
		/// opposite directions.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetICOptions([In] Int32 bAddToIC, [In, MarshalAs(UnmanagedType.BStr)] string bsImageName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetICOptions(out Int32 pbAddToIC, [MarshalAs(UnmanagedType.BStr)] out string pbsImageName);
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("8B371DA3-4D39-4D41-9D7F-77B47C13F1D4"), TypeIdentifier]
	public interface ICryptInfo
	{
		/// <summary>
		/// HashesCount and GetHashInfo pair a count with an index-based getter that yields an id
		/// and a name; the encryption algorithm members repeat that shape.
		/// </summary>
		[DispId(1610678272)]
		Int32 HashesCount { [MethodImpl(MethodImplOptions.InternalCall)] get; }

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetHashInfo([In] Int32 nIndex, out Int32 pnHashId, [MarshalAs(UnmanagedType.BStr)] out string pbsName);

		[DispId(1610678274)]
		Int32 EncriptionAlgorithmsCount { [MethodImpl(MethodImplOptions.InternalCall)] get; }

		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetEncriptionAlgorithmInfo([In] Int32 nIndex, out Int32 pnEncAlgId, [MarshalAs(UnmanagedType.BStr)] out string pbsName);
	}

	[ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("F7806B7E-BD4F-4EE5-8E04-1C3502FB50B2")]
	public interface IDTAutoplayHandler
	{
		/// <summary>
		/// letter is a signed byte, so a C# char needs a cast such as (sbyte)'E', which is 69;
		/// characters above 127 do not fit.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void BlockAutoRun([In] sbyte letter, [In] Int32 bUseWindowHandler);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void StopBlock();
	}
}

/*
 * Declares the COM dispatch interface for a shell shortcut: callers set TargetPath and
 * IconLocation, read FullName, and call Save to write the shortcut out.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
	/// <summary>
	/// InterfaceIsIDispatch routes each call through IDispatch by the DispId on the member, so
	/// those numbers, not member order, must match the COM object.
	/// </summary>
	[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), DefaultMember("FullName"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWshShortcut
	{

		[DispId(0)]
		string FullName { [return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime),
			 DispId(0)] get; }

		[DispId(1003)]
		string IconLocation { [return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime),
			 DispId(1003)] get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime),
			 DispId(1003)]
			[param: MarshalAs(UnmanagedType.BStr), In] set; }

		[DispId(1005)]
		string TargetPath { [return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime),
			 DispId(1005)] get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime),
			 DispId(1005)]
			[param: MarshalAs(UnmanagedType.BStr), In] set; }

		/// <summary>
		/// Setting properties only changes the object in memory; Save is the call that writes the
		/// shortcut file.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2001)]
		void Save();

	}

}

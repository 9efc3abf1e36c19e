/*
 * Wraps Windows shell and registry work: pinning a folder to Quick Access with a custom icon,
 * adding or removing a Links shortcut on Windows versions below 10, and reading or writing the
 * Config flags that decide whether the shell extensions should be registered. Shell calls go
 * through COM objects created by ProgID or CLSID and bound at run time. The pinning and shortcut
 * methods swallow every exception, so callers get no sign of failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using JalraLia.NET.Common;
using JalraLia.NET.Common.Utils;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using Shell32;
using File = System.IO.File;
using Folder = Shell32.Folder;
using FolderItem = Shell32.FolderItem;

namespace DotNetCommon.Utils
{
	public class ShellUtils
	{
		//////////////////////////////////////////////////////////////////////////////////////////
		//////////////////////////////////////////////////////////////////////////////////////////
		/// FOLDER SHORTCUTS
		public static Folder GetShell32Folder(string folderPath)
		{
			// Creates the shell automation object from its ProgID and calls NameSpace through
			// dynamic binding; the result is converted to Shell32.Folder on return.
			var shellAppType=Type.GetTypeFromProgID("Shell.Application");
			dynamic shell = Activator.CreateInstance(shellAppType);
			return shell.NameSpace(folderPath);
		}
		
		/// <summary>
		/// Copies the application icon into the folder as DTFolder.ico and points desktop.ini at
		/// it. Hidden and System are cleared from an existing desktop.ini first, because
		/// overwriting a hidden file with WriteAllText throws UnauthorizedAccessException.
		/// </summary>
		private static void ApplyFolderIcon(string targetFolderPath)
		{
			var configIniPath=Path.Combine(targetFolderPath, "desktop.ini");

			if (File.Exists(configIniPath))
			{
				FileAttributes attrIni=File.GetAttributes(configIniPath);
				File.SetAttributes(configIniPath, attrIni&~(FileAttributes.Hidden|FileAttributes.System));
			}

			var targetIconPath=targetFolderPath+"\\DTFolder.ico";

			// Needs a resource named IcoApp whose text is a resource URI; if it is missing, the
			// ToString call throws.
			var stream=global::System.Windows.Application.GetResourceStream(new Uri(global::System.Windows.Application.Current.TryFindResource("IcoApp").ToString())).Stream;
			using (FileStream fileStream=new FileStream(targetIconPath, FileMode.Create, FileAccess.Write))
				stream.CopyTo(fileStream);

			var configIniContents=new StringBuilder()
				.AppendLine("[.ShellClassInfo]")
				.AppendLine("IconResource="+targetIconPath+",0")
				.AppendLine("IconFile="+targetIconPath)
				.AppendLine("IconIndex=0")
				.ToString();

			// Explorer reads desktop.ini only in folders marked System or ReadOnly, which is why
			// the folder gets the System flag after the file is written and hidden.
			File.WriteAllText(configIniPath, configIniContents);

			// [desktop.ini] [hidden], [system]
			File.SetAttributes(configIniPath, File.GetAttributes(configIniPath)|FileAttributes.Hidden|FileAttributes.System);

			// [folder] [system]
			File.SetAttributes(targetFolderPath, File.GetAttributes(targetFolderPath)|FileAttributes.System);
		}
		
		public static void AddToFavorites(string folder)
		{
			if (Environment.OSVersion.Version.Major>=10)
				return;
			
			try
			{
				var linksFolder=Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)+"\\"+"Links";
				string linkPath=linksFolder+"\\"+"Catch!.lnk";
				
				// An existing Catch!.lnk is kept even if it targets another folder.
				if (File.Exists(linkPath))
					return;
					
				if (!Directory.Exists(linksFolder))
					Directory.CreateDirectory(linksFolder);


				Guid clsidShell=new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8");                        //CLSID_WScriptShell
				Type typeShell=Marshal.GetTypeFromCLSID(clsidShell);
				dynamic shell=Activator.CreateInstance(typeShell);
				dynamic shortcut=shell.CreateShortcut(linkPath);

				shortcut.TargetPath=folder;
				shortcut.IconLocation=Assembly.GetEntryAssembly().Location;
				shortcut.Save();
			}
			catch (Exception ex) {}  
		}
		
		public static void RemoveFromFavorites(string folder)
		{
			if (Environment.OSVersion.Version.Major>=10)
				return;
			try
			{
				// Deletes the path AddToFavorites writes, whatever folder it points to;
				// File.Delete does nothing when the file is missing.
				File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)+"\\"+"Links"+"\\"+"Catch!.lnk");
			}
			catch (Exception ex) {}  
		}
		
		//////////////////////////////////////////////////////////////////////////////////////////
		//////////////////////////////////////////////////////////////////////////////////////////
		/// QUICK ACCESS ELEMENTS

		public static void SetQuickAccess(string folder)
		{
			try
			{
				string name, path;

				var objFolder = GetShell32Folder("");

				// ParseName returns null when the folder is not found, so the next line throws and
				// the catch ends the method without pinning or writing the icon.
				var objFolderItem = objFolder.ParseName(folder);

				name = objFolderItem.Name;
				path = objFolderItem.Path;
				objFolderItem.InvokeVerb("pintohome");
				
				ApplyFolderIcon(folder);
			}
			catch (Exception ex)
			{}  
		}

		public static void RemoveQuickAccess(string folder)
		{
			try
			{
				folder=folder.TrimEnd('\\').TrimEnd('/');
				
				Folder objShell=GetShell32Folder("shell:::{679f85cb-0220-4080-b29b-5540cc05aab6}");
				var strFolderLower = folder.ToLower();
				foreach (FolderItem item in objShell.Items())
				{
					// This is a whole-path match that ignores case and trailing separators, so
					// subfolders or "C:\x2" for "C:\x" stay pinned.
					if (item.Path.TrimEnd('\\').TrimEnd('/').ToLower()==strFolderLower)
					{
						// Every matching item is unpinned, not just the first.
						item.InvokeVerb("unpinfromhome");
					}
				}
			}
			catch (Exception ex)
			{}  
		}

		//////////////////////////////////////////////////////////////////////////////////////////
		//////////////////////////////////////////////////////////////////////////////////////////
		/// SHELL EXTENSIONS REGISTRY
		
		public static bool IsShellExtensionsRegistered()
		{
			// Registration is judged only by whether this CLSID key exists under
			// HKEY_CLASSES_ROOT.
			return Registry.ClassesRoot.OpenSubKey("CLSID\\{C06369D6-E77D-4626-9656-1256312BD576}", false)!=null;
		}
		
		public static bool IsShellExtensionsEnabled()
		{
			return (RegistryHelper.GetBool("Config", "ShellMount", false) ||
					RegistryHelper.GetBool("Config", "ShellMountTC", false) ||
					RegistryHelper.GetBool("Config", "ShellEditBurn", false) ||
					RegistryHelper.GetBool("Config", "ShellDevices", false));
		}

		public static bool IsCatchShellExtensionsEnabled()
		{
			// Unlike the four flags above, this one defaults to true.
			return RegistryHelper.GetBool("Config", "ShellExtensionsCatch", true);
		}

		/// <summary>
		/// True when the extensions are wanted but the key is missing, or unwanted but the key
		/// exists; shouldBeRegistered reports the wanted state.
		/// </summary>
		public static bool IsShellExtensionsNeedChangeState(out bool shouldBeRegistered)
		{
			shouldBeRegistered=IsShellExtensionsEnabled()||IsCatchShellExtensionsEnabled();
			var act=( IsShellExtensionsEnabled()||IsCatchShellExtensionsEnabled() )&&!IsShellExtensionsRegistered();
			var deact=!IsShellExtensionsEnabled()&&!IsCatchShellExtensionsEnabled()&&IsShellExtensionsRegistered();
			return (act||deact);
		}
		
		public static void DisableShellExtensionsRegistration()
		{
			// Deletes the four values IsShellExtensionsEnabled reads but leaves the Catch flag, so
			// registration can still be wanted afterwards.
			RegistryHelper.DeleteValue("Config", "ShellMount");
			RegistryHelper.DeleteValue("Config", "ShellMountTC");
			RegistryHelper.DeleteValue("Config", "ShellEditBurn");
			RegistryHelper.DeleteValue("Config", "ShellDevices");
		}
		
		public static void TurnOnShellExtensions()
		{
			// Rewrites each flag with its current value, passing true as the GetBool default.
			RegistryHelper.SetValue("Config", "ShellMount", RegistryHelper.GetBool("Config", "ShellMount", true));
			RegistryHelper.SetValue("Config", "ShellMountTC", RegistryHelper.GetBool("Config", "ShellMountTC", true));
			RegistryHelper.SetValue("Config", "ShellEditBurn", RegistryHelper.GetBool("Config", "ShellEditBurn", true));
			RegistryHelper.SetValue("Config", "ShellDevices", RegistryHelper.GetBool("Config", "ShellDevices", true));
		}
	}
}

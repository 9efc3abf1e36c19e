// The engine's type library is not in the sources: the numbering of this enum is unknown. The
// members are the ones the callers use, numbered in the order they are listed.
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
	/// <summary>
	/// Answer of IReplaceItemEvents.NeedReplaceFile for a file that is already in the project.
	/// </summary>
	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.enumFileExistsAction")]
	public enum enumFileExistsAction : int
	{
		feaReplace = 0,
		feaLeave = 1,
	}
}

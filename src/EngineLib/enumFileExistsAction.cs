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

using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
	/// <summary>
	/// Kind of a node of a file tree (INode.type).
	/// </summary>
	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.ImageType")]
	public enum ImageType : int
	{
		itFolder = 0,
		itImageFile = 1,
	}
}

// The engine's type library is not in the sources: the numbering of this enum is unknown apart
// from tdTrackObject. The callers pass it as an int to IMediaInfo.GetTrack, and where they pass a
// literal to read a track's type it is 1.
using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
	/// <summary>
	/// How much of a track IMediaInfo.GetTrack fills in (its bCopyStrData argument).
	/// </summary>
	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.TTrackDif")]
	public enum TTrackDif : int
	{
		tdTrackObject = 1,
	}
}

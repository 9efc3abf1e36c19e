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

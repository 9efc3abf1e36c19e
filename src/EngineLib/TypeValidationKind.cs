using System;
using System.Runtime.InteropServices;

namespace EngineLib
{
	/// <summary>
	/// Kind of validation asked of IImageInfo.RefreshValidation.
	/// </summary>
	[TypeIdentifier("36EDDFF6-EBFB-41CC-BD63-B84833AA20A1", "EngineLib.TypeValidationKind")]
	public enum TypeValidationKind : int
	{
		/// <summary>
		/// Validation of an image on a network path.
		/// </summary>
		vtNetworkPass = 1,
	}
}

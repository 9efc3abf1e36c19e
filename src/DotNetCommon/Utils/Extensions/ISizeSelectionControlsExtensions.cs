/*
 * Turns a byte count into a Size and unit on the controls. Anything under 1 MiB becomes 64 MB.
 * Anything over 10 GiB is rounded up to whole GB, and the rest is rounded up to whole MB.
 */
using DotNetCommon.Interfaces;
using System;

namespace DotNetCommon.Utils.Extensions
{
    public static class ISizeSelectionControlsExtensions
    {
		public static void SetSize(this ISizeSelectionControls ISizeSelectionControls, long size)
		{
			if (size < Math.Pow(1024, 2))
			{
				ISizeSelectionControls.Size = 64;
				ISizeSelectionControls.SizeMeasurement = Enums.SizeMeasurement.MB;
			}
			else if (size > Math.Pow(1024, 3) * 10)
			{
				// For example, 12 GiB plus one byte becomes 13 GB. Exactly 10 GiB does not pass
				// the test, so it falls through to 10240 MB.
				ISizeSelectionControls.Size = (uint)Math.Ceiling(size / Math.Pow(1024, 3));
				ISizeSelectionControls.SizeMeasurement = Enums.SizeMeasurement.GB;
			}
			else
			{
				ISizeSelectionControls.Size = (uint)Math.Ceiling(size / Math.Pow(1024, 2));
				ISizeSelectionControls.SizeMeasurement = Enums.SizeMeasurement.MB;
			}
		}
	}
}

/*
 * Seven outcomes of an add or replace prompt, 0 to 6, with per-item and All variants.
 */
using System.Windows;
using System.Windows.Controls;
using DotNetCommon.ViewModel.WavPlayer;
using DotNetCommon.ViewModel.Base;

namespace DotNetCommon.View.SecondaryWindows {
	public enum AddReplaceResult {
		Replace = 0,
		ReplaceAll = 1,
		Leave = 2,
		LeaveAll = 3,
		None = 4,
		Cancelled = 5,
		NotDefined = 6
	}

}

/*
 * CD and DVD, values 1 and 2, each with a Description display label.
 */
using System.ComponentModel;

namespace DotNetCommon.Enums {
	public enum WritableDiscType {
		[Description("CD - 700 Mb")]
		CD = 1,
		[Description("DVD - 4,448 Mb")]
		DVD = 2
	}
}

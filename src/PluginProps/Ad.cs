/*
 * Enumerations for ad placement, ad sizes, in-app purchase outcomes and calendar units, where
 * AdUserPos builds each screen position out of AdPos bit flags.
 */
using Ionic.Zlib;
using UnityEngine;
using System.Security.Cryptography;
namespace PluginProps
{
	public enum AdUserPos{
		/// <summary>
		/// Each value is a bitwise OR of AdPos flags, for example TOPLEFT = 2|1 = 3 and BOTTOMRIGHT
		/// = 8|4 = 12.
		/// </summary>
		TOPLEFT = AdPos.TOP | AdPos.LEFT,
		TOP     = AdPos.TOP | AdPos.CENTER_HORIZONTAL,
		TOPRIGHT = AdPos.TOP | AdPos.RIGHT,
		LEFT     = AdPos.LEFT | AdPos.CENTER_VERTICAL,
		/// <summary>
		/// This value is 16|32 = 48, which is a different number from AdPos.CENTER (64).
		/// </summary>
		CENTER   = AdPos.CENTER_VERTICAL | AdPos.CENTER_HORIZONTAL,
		RIGHT    = AdPos.RIGHT | AdPos.CENTER_VERTICAL,
		BOTTOMLEFT = AdPos.BOTTOM | AdPos.LEFT,
		BOTTOM     = AdPos.BOTTOM | AdPos.CENTER_HORIZONTAL,
		BOTTOMRIGHT = AdPos.BOTTOM | AdPos.RIGHT
	}
	public enum AdType{
		BANNER = 1,//320,50
		SQUARE = 2,//300,250
		LEADERBOARD = 3,//728,90
		LARGEBANNER = 4,//320,100
		SMARTBANNER = 5//all screen
	}
	public enum AdUserType{
		BANNER = 1,//320,50
		SQUARE = 2//300,250
	}
	/// <summary>
	/// The values are distinct powers of two, so they combine as flags without overlapping.
	/// </summary>
	public enum AdPos{
		LEFT = 1,
		TOP = 2,
		RIGHT = 4,
		BOTTOM = 8,
		CENTER_VERTICAL = 16,
		CENTER_HORIZONTAL = 32,
		CENTER = 64
	}
	public enum InAppType{
		InAppNoPayment,
		InAppNoWantToBuy,
		InAppWantToBuy,
		InAppFailed,
		InAppRestored,
		InAppRestoredFailed,
		InAppBuyed,
		InAppRefound
	}
	/// <summary>
	/// Each value is a power of two starting at 4, so the values can also be combined as flags.
	/// </summary>
	public enum CalendarUnit
	{
		Year  = 4,
		Month = 8,
		Day = 16,
		Hour = 32,
		Minute = 64,
		Second = 128,
		Week = 256,
	}
}

/*
 * Writes today's date into txt using the long date pattern of the first culture whose English name
 * starts with the device's system language.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class WatZeDate2Day : MonoBehaviour
{
	public Text txt;
	void Start()
	{
		System.Globalization.DateTimeFormatInfo culDateTimeInfo = null;
		System.Globalization.CultureInfo[] info = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures);
		foreach(System.Globalization.CultureInfo cul in info)
		{
			try{
				// The prefix match ignores case, so the first match in enumeration order wins; a
				// culture that throws is skipped.
				if (cul.EnglishName.ToLower().StartsWith(Application.systemLanguage.ToString().ToLower()))
				{
					culDateTimeInfo = cul.DateTimeFormat;
					break;
				}
			}catch(Exception){}

		}
		// No match falls back to the current culture.
		if (culDateTimeInfo == null)
			culDateTimeInfo = System.Globalization.DateTimeFormatInfo.CurrentInfo;
		DateTime date = DateTime.Now;
		txt.text = date.ToString(culDateTimeInfo.LongDatePattern,culDateTimeInfo);
	}
}

/*
 * Helpers for the values of the exported presentation XML: Office flags (-1 for true), Office RGB
 * integers (red in the low byte) and the fields of a PRESPRO tag value, written as
 * "Name=Value;Name=Value".
 */
using System;
using System.Drawing;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	public class PptXmlUtility
	{
		/// <summary>
		/// "-1" and "1" (msoTrue, msoCTrue) and "True" are true; anything else is false.
		/// </summary>
		public static bool ConvertToBoolean(string value)
		{
			return value == "-1" || value == "1" || String.Compare(value, "true", true) == 0;
		}

		public static Color ColorFromRgb(int rgb)
		{
			return Color.FromArgb(rgb & 0xff, (rgb >> 8) & 0xff, (rgb >> 16) & 0xff);
		}

		/// <summary>
		/// The value of the named field, or null when the tag has no such field.
		/// </summary>
		public static string ExtractTagField(string tagValue, string fieldName)
		{
			foreach(string field in tagValue.Split(';'))
			{
				int equals = field.IndexOf('=');
				if(equals > 0 && String.Compare(field.Substring(0, equals).Trim(), fieldName, true) == 0)
					return field.Substring(equals + 1).Trim();
			}
			return null;
		}

		public static string ExtractTagField(string tagValue, string fieldName, string defaultValue)
		{
			string value = ExtractTagField(tagValue, fieldName);
			return value == null ? defaultValue : value;
		}
	}
}

using System;

namespace GartaLio
{
	public static class CEnumUtils
	{
		public static T[] GetValues<T>()
		{
			return (T[])Enum.GetValues(typeof(T));
		}

		/// <summary>
		/// Accepts only the name of a defined member (case as written); empty text, unknown names and
		/// numbers give false.
		/// </summary>
		public static bool TryParse<T>(string aText, out T aValue) where T : struct
		{
			aValue = default(T);
			if (string.IsNullOrEmpty(aText) || !Enum.IsDefined(typeof(T), aText))
				return false;
			aValue = (T)Enum.Parse(typeof(T), aText);
			return true;
		}
	}
}

using System;

namespace GartaLio
{
	public static class CEnumUtils
	{
		/// <summary>
		/// The members of T in value order.
		/// </summary>
		public static T[] GetValues<T>()
		{
			return (T[])Enum.GetValues(typeof(T));
		}
	}
}

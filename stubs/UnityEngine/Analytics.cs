// Stand-in for the Unity engine: UnityEngine.Analytics. Nothing is sent; CustomEvent records each event it
// gets, in order, for the start and the tests to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum Gender
	{
		Male,
		Female,
		Unknown,
	}

	public enum AnalyticsResult
	{
		Ok,
		InvalidData,
	}

	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (string.IsNullOrEmpty(customEventName))
				return AnalyticsResult.InvalidData;
			events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, new Dictionary<string, object>(eventData)));
			return AnalyticsResult.Ok;
		}
	}
}

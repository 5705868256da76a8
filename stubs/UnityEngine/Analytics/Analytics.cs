// Stand-in for Unity Analytics (UnityEngine.Analytics): records the custom events and sends nothing.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	/// <summary>Custom events, kept in <see cref="RecordedEvents"/>.</summary>
	public static class Analytics
	{
		/// <summary>Every event sent, in order, with its data (null when none).</summary>
		public static readonly List<(string Name, IDictionary<string, object> Data)> RecordedEvents = new List<(string, IDictionary<string, object>)>();

		/// <summary>Records an event.</summary>
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
			RecordedEvents.Add((customEventName, eventData));
		}
	}
}

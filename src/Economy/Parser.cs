/*
 * Serializes a list of tracking events to one JSON string with SimpleJSON. Every timestamp and
 * data value becomes invariant-culture text, so the output does not depend on the device's locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

namespace Economy {
	public static class Parser {
		/// <summary>
		/// {"events":[{"name":..,"timestamp":..,"data":{..}}, ...]}; values are written as text.
		/// </summary>
		public static string EventsToJson(List<TrackingEvent> events) {
			JSONArray array = new JSONArray();
			foreach (TrackingEvent trackingEvent in events) {
				JSONClass node = new JSONClass();
				node[JsonFields.EVENT_NAME] = trackingEvent.Name;
				node[JsonFields.EVENT_TIMESTAMP] = trackingEvent.Timestamp.ToString(CultureInfo.InvariantCulture);
				JSONClass data = new JSONClass();
				// A null Data still yields an empty data object, so every event has the same three
				// keys.
				if (trackingEvent.Data != null) {
					foreach (KeyValuePair<string, object> field in trackingEvent.Data) {
						data[field.Key] = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
					}
				}
				node[JsonFields.EVENT_DATA] = data;
				array.Add(node);
			}
			JSONClass root = new JSONClass();
			root[JsonFields.EVENTS] = array;
			return root.ToString();
		}
	}
}

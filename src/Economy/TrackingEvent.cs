using System;
using System.Collections.Generic;

namespace Economy {
	/// <summary>
	/// One named event with its data and the time it was made (ms since 1970, UTC); queued through
	/// EconomyEventManager, which checks whether tracking is on.
	/// </summary>
	public class TrackingEvent {
		public string Name { get; private set; }
		public Dictionary<string, object> Data { get; private set; }
		public long Timestamp { get; private set; }

		public TrackingEvent(string name, Dictionary<string, object> data) {
			Name = name;
			Data = data;
			Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public void AddEventToQueue() {
			LocalStorageFactory.GetInstance().AddEventToQueue(this);
		}
	}
}

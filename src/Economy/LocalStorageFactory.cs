using System;
using System.Collections.Generic;

namespace Economy {
	/// <summary>
	/// The economy's local store: the queue of tracking events waiting to be sent, oldest first.
	/// Safe to use from any thread.
	/// </summary>
	public class LocalStorageFactory {
		private static LocalStorageFactory instance = new LocalStorageFactory();
		private List<TrackingEvent> eventQueue = new List<TrackingEvent>();

		public static LocalStorageFactory GetInstance() {
			return instance;
		}

		public void AddEventToQueue(TrackingEvent trackingEvent) {
			lock (eventQueue) {
				eventQueue.Add(trackingEvent);
			}
		}

		/// <summary>The oldest events, at most count; they stay queued until deleted.</summary>
		public List<TrackingEvent> GetEventsByNumber(int count) {
			lock (eventQueue) {
				return eventQueue.GetRange(0, Math.Min(count, eventQueue.Count));
			}
		}

		public void DeleteEventsFromQueue(List<TrackingEvent> events) {
			lock (eventQueue) {
				foreach (TrackingEvent trackingEvent in events) {
					eventQueue.Remove(trackingEvent);
				}
			}
		}
	}
}

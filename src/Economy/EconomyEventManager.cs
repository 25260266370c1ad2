/*
 * Sends queued tracking events to a remote service in batches. Both adding and sending first check
 * that the configured event interval is non-negative and the game is not in play test. A send
 * reads up to EVENT_MAX_BATCH_SIZE events from local storage and posts them as JSON. A listener
 * that holds the batch removes those events from storage when the request either succeeds or
 * fails.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Economy
{ 
	public class EconomyEventManager
	{
		private object eventSendingLock=new object();
		public EconomyEventManager ()
		{
		}
		
		private static volatile EconomyEventManager instance=new EconomyEventManager();
		public static EconomyEventManager GetInstance()
		{
			if(instance == null)
			{
					instance = new EconomyEventManager();
			}
			
			return instance;
		}
		
		private bool EventTrackingEnabled()
		{
			bool isInPlayTest = EconomyManager.GetInstance().IsInPlayTest();
			// A negative interval turns tracking off. Zero still counts as enabled.
			bool isEventSendingInterval = EconomyConfiguration.GetInstance().GameConfig.EventSenderInterval() >= 0;
			
			return isEventSendingInterval && !isInPlayTest;
		}
		
		public void AddEventToQueue(TrackingEvent current)
		{
			if(EventTrackingEnabled())
			{
				current.AddEventToQueue();
			}
		}
		
		public void SendEventQueue()
		{
			if(!EventTrackingEnabled())
			{
				return;
			}
			
			// The lock covers reading the batch, attaching its listener and issuing the request,
			// so two sends cannot interleave these steps.
			lock(eventSendingLock)
			{
				List<TrackingEvent> events= LocalStorageFactory.GetInstance().GetEventsByNumber(DefaultRuntimeValues.EVENT_MAX_BATCH_SIZE);
				//nothing to send...
				if(events.Count==0)
				{
					return;
				}
				
				RecordEventRemoteRequestListener generic=GetRecordEventGenericRequestListener();
				// There is one component per game object, so each send replaces the listener that
				// an earlier send attached.
				generic.Listener=new PurchaseRecordEventListener(events);
				RemoteServiceFactory.GetInstance().RecordEvents(Parser.EventsToJson(events),generic);
			}
		}
		
		internal RecordEventRemoteRequestListener GetRecordEventGenericRequestListener()
		{
			GameObject gameObject=EconomyManager.GetInstance().GetGameObject();
			RecordEventRemoteRequestListener generic=gameObject.GetComponent<RecordEventRemoteRequestListener>();
			// A Unity component in a boolean test is false when it is missing or destroyed, and in
			// either case a new component is added.
			if(!generic)
			{
				generic = gameObject.AddComponent<RecordEventRemoteRequestListener>();
			}
			return generic;
		}
		
		private class PurchaseRecordEventListener:RecordEventListener
		{
			private List<TrackingEvent> events;
			
			public PurchaseRecordEventListener(List<TrackingEvent> events)
			{
				this.events=events;
			}
			
			public List<TrackingEvent> Events
			{	
				get { return events;}
			}
			
			public void OnSuccess()
			{
				LocalStorageFactory.GetInstance().DeleteEventsFromQueue(events);
			}
			
			public void OnError()
			{
				//same log will be send twice causing double data
				LocalStorageFactory.GetInstance().DeleteEventsFromQueue(events);
			}
		}
	}
}

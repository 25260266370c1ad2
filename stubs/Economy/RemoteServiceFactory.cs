// Stand-in for the economy server (Economy.RemoteServiceFactory): keeps each batch of events it receives and answers it through the listener.
using System.Collections.Generic;
using UnityEngine;

namespace Economy {
    public class RemoteServiceFactory {
        private static RemoteServiceFactory _instance = new RemoteServiceFactory();

        /// <summary>The JSON of each batch received, in order.</summary>
        public readonly List<string> receivedBatches = new List<string>();

        public static RemoteServiceFactory GetInstance() {
            return _instance;
        }

        public void RecordEvents(string eventsJson, RecordEventRemoteRequestListener listener) {
            receivedBatches.Add(eventsJson);
            Debug.Log("Economy server: recorded events " + eventsJson);
            listener.OnSuccess("{\"status\":\"ok\"}");
        }
    }
}

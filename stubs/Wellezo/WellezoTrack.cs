// Stand-in for the maker's analytics SDK (Wellezo.Dravalin WellezoTrack and its API client DapiClientV2): keeps and logs each call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wellezo.Dravalin {
    public class DapiClientV2 {
        public static readonly DapiClientV2 Singleton = new DapiClientV2();
    }

    public class WellezoTrack {
        public class Call {
            public string method;
            public string name;
            public int amount;
            public Dictionary<string, object> data;
        }

        public static readonly WellezoTrack Singleton = new WellezoTrack();

        public DapiClientV2 client;
        /// <summary>Each Log call, in order.</summary>
        public readonly List<Call> calls = new List<Call>();

        public static void Initialize(DapiClientV2 client) {
            Singleton.client = client;
            Debug.Log("WellezoTrack initialized");
        }

        public void LogInstall(string source, Dictionary<string, object> data) {
            Keep("LogInstall", source, 0, data);
        }

        public void LogVisit(Dictionary<string, object> data) {
            Keep("LogVisit", null, 0, data);
        }

        public void LogCount(string counter, Dictionary<string, object> data) {
            Keep("LogCount", counter, 0, data);
        }

        public void LogEconomy(int amount, string currency, Dictionary<string, object> data) {
            Keep("LogEconomy", currency, amount, data);
        }

        private void Keep(string method, string name, int amount, Dictionary<string, object> data) {
            calls.Add(new Call { method = method, name = name, amount = amount, data = data });
            string fields = data == null ? "" : string.Join(", ", data.Select(p => p.Key + "=" + p.Value));
            Debug.Log("WellezoTrack." + method + " " + name + " " + amount + ": " + fields);
        }
    }
}

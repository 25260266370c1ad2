using UnityEngine;

namespace Economy {
	/// <summary>
	/// Lives on the economy's GameObject and receives the server's answer to a record-events
	/// request, passing it on to the current Listener.
	/// </summary>
	public class RecordEventRemoteRequestListener : MonoBehaviour {
		public RecordEventListener Listener { get; set; }

		public void OnSuccess(string response) {
			Debug.Log("RecordEvents succeeded: " + response);
			Listener.OnSuccess();
		}
	}
}

namespace Economy {
	/// <summary>Told how the server took a batch of tracking events.</summary>
	public interface RecordEventListener {
		void OnSuccess();
		void OnError();
	}
}

/*
 * String constants for JSON keys, so every reader and writer spells each key the same way. The
 * first group names the game config, its signature and its option flags, and the second is the
 * layout Parser.EventsToJson writes for tracking events.
 */
namespace Economy {
	/// <summary>
	/// Key names of the economy's JSON: the game config and its flags, and the tracking events
	/// sent to the server.
	/// </summary>
	public static class JsonFields {
		/// <summary>
		/// These are key names only, and nothing here reads or checks the values stored under them.
		/// </summary>
		public const string GAME_CONFIG = "game_config";
		public const string GAME_CONFIG_SIGNATURE = "game_config_signature";
		public const string SUPPRESS_VIRTUAL_TRANSACTIONS = "suppress_virtual_transactions";
		public const string SKIP_CHECKSUMS = "skip_checksums";
		public const string ALLOW_NEGATIVE_BALANCES = "allow_negative_balances";
		public const string ALLOW_NEGATIVE_GOODS = "allow_negative_goods";
		public const string BATCH_VIRTUAL_TRANSACTIONS = "batch_virtual_transactions";
		public const string VIRTUAL_TRANSACTIONS_MAX_BATCH_SIZE = "virtual_transactions_max_batch_size";
		public const string TRANSACTION_SENDER_INTERVAL = "transaction_sender_interval";
		public const string EVENT_SEND_INTERVAL = "event_send_interval";
		public const string VIRTUAL_TRANSACTIONS_QUEUE_SEND_TRIGGER = "virtual_transactions_queue_send_trigger";
		public const string DUPLICATE_CREATE_IAP = "duplicate_create_iap";
		public const string DUPLICATE_HANDLE_IAP = "duplicate_handle_iap";
		public const string SKIP_LOCAL_STORAGE_CHECKSUMS = "skip_local_storage_checksums";
		public const string RETRY_HANDLE_IAP = "retry_handle_iap";
		public const string TRACK_LOG_COUNT_MAX_BATCH_SIZE = "track_log_count_max_batch_size";
		public const string TRACK_LOG_COUNT_SENDER_INTERVAL = "track_log_count_sender_interval";
		public const string PLAY_TEST_GAME = "play_test_game";

		/// <summary>
		/// Parser nests these keys: EVENTS holds the array, and each element carries EVENT_NAME,
		/// EVENT_TIMESTAMP and an EVENT_DATA object. Changing a value here changes the JSON sent
		/// out.
		/// </summary>
		public const string EVENTS = "events";
		public const string EVENT_NAME = "name";
		public const string EVENT_TIMESTAMP = "timestamp";
		public const string EVENT_DATA = "data";
	}
}

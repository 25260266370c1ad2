/*
 * Holds default intervals, batch sizes and a queue trigger. EconomyGameConfigData returns six of
 * them when the game config lacks the matching key, and EconomyEventManager reads
 * EVENT_MAX_BATCH_SIZE directly.
 */
namespace Economy
{
	public static class DefaultRuntimeValues
	{
		/// <summary>
		/// The fields are static and not readonly, so an assignment at runtime changes every later
		/// fallback.
		/// </summary>
		public static long PERIODIC_EVENT_SENDER_INTERVAL = 60000;
		public static long PERIODIC_COUNTER_SENDER_INTERVAL = 180000;
		public static long PERIODIC_PLAYER_SYNC_INTERVAL = 1800000;
		public static long PERIODIC_FULL_SYNC_INTERVAL = 21600000;
		public static long PERIODIC_TRANSACTION_SAVE_INTERVAL = 30000;
		public static long PERIODIC_TRANSACTION_SENDER_INTERVAL = 60000;
		public static int TRANSACTION_MAX_BATCH_SIZE = 20;
		public static int TRACK_MAX_BATCH_SIZE = 3;
		public static long TRACK_SENDER_INTERVAL = 5000; //(ms)
		public static int TRANSACTION_QUEUE_SEND_TRIGGER = 5;
		public static int EVENT_MAX_BATCH_SIZE = 20;
	}
}

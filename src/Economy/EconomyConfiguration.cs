namespace Economy {
	/// <summary>
	/// Holds the current game config; until one is set, every setting reads its default.
	/// </summary>
	public class EconomyConfiguration {
		private static EconomyConfiguration instance = new EconomyConfiguration();

		public EconomyGameConfigData GameConfig { get; set; }

		private EconomyConfiguration() {
			GameConfig = new EconomyGameConfigData(null, null);
		}

		public static EconomyConfiguration GetInstance() {
			return instance;
		}
	}
}

/*
 * Holds the library version string and the path names for saved game version, game config and
 * offline catalog data.
 */
namespace Economy
{
	public static class EconomyConstants
	{
		public static string kWellezoEconomyVersion = "2.17.1";
		public static string gameVersionDataFilePath = "WellezoEconomyGameVersion";
		public static string gameConfigDataFilePath = "WellezoEconomyGameConfigData";
		public static string offlineCatalogDataFilePath = "WellezoEconomyOfflineCatalogData";
	}
}

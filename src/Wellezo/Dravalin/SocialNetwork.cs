/*
 * Assigns each social network a fixed integer code.
 */
namespace Wellezo.Dravalin
{
	public enum SocialNetwork
	{
		Facebook = 1,
		Google = 21,
		/// <summary>
		/// GooglePlay shares Google's value 21, so the two compare equal.
		/// </summary>
		GooglePlay = Google,
		Twitter = 13,
		Wellezo = 18,
		WellezoWithFriends = 104,
		Anonymous = 24,
        GameCenter = 36,
    }
}

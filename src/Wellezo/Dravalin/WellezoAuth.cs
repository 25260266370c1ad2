/*
 * Two authentication modes are numbered from one, so the default value, zero, matches neither.
 */
namespace Wellezo.Dravalin
{
	public enum WellezoAuth
	{
		None = 1,
		Anonymous = 2
	}
}

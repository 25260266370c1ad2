/// <summary>
/// Registers every prefab the game loads through Resources.Load. Unity would ship them as assets;
/// here each is built in code, in its plainest working form, the first time it is loaded. The
/// player and the tests call RegisterAll once before the scene is built.
/// </summary>
public static class GameResources {
    private static bool registered = false;

    public static void RegisterAll() {
        if (registered) {
            return;
        }
        registered = true;

        WorldResources.Register();
        GameplayResources.Register();
        ScreenResources.Register();
    }
}

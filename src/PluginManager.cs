// Creates and holds the native plugin wrappers.
public class PluginManager
{
    public static PluginManager Instance { get; } = new PluginManager();

    public readonly MoreGame moreGame = new MoreGame();
}

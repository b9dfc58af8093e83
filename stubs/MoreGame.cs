// Stand-in for the native more-games plugin, a cross-promotion ad service: its "downloaded" images
// are the files of the folder that the setting MORE_GAME_DIR names.
using UnityEngine;

public class MoreGame
{
    string m_GameObjectName;

    static string Folder => Environment.GetEnvironmentVariable("MORE_GAME_DIR") ?? "";

    public void setGameObjectNameForMGM(string name) { m_GameObjectName = name; }
    public void refresh() { UnityPlayer.UnitySendMessage(m_GameObjectName, "OnMoreGameDownloadImagesFinished", ""); }

    // Nobody closes the view here.
    public void show(int type)
    {
        Console.WriteLine("More games view opened (type " + type + ")");
        UnityPlayer.UnitySendMessage(m_GameObjectName, "OnMoreGameDidAppear", "");
        UnityPlayer.UnitySendMessage(m_GameObjectName, "OnMoreGameDidDisappear", "");
    }

    public string getButtonImagePath() { return ImagePath("button.png"); }
    public string getSmallButtonImagePath() { return ImagePath("small_button.png"); }
    public string getFirstAppIconPath() { return getIconsPath().FirstOrDefault() ?? ""; }

    // An empty icon failed to download.
    public List<string> getIconsPath()
    {
        string[] icons = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "icon*.png") : [];
        return icons.Order(StringComparer.Ordinal).Select(f => new FileInfo(f).Length > 0 ? f : "").ToList();
    }

    static string ImagePath(string name) => File.Exists(Path.Combine(Folder, name)) ? Path.Combine(Folder, name) : "";
}

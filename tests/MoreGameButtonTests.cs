/*
 * Drives MoreGameButton through frames of UnityPlayer.Update and checks its placement, visibility,
 * icon rotation, press tint, click output and texture cleanup. Each test gets a fresh GameObject
 * with an Image and the button, then reads results back from that Image, from the child named Icon
 * and from the event names the listeners record. Dispose destroys the object, so tests share no
 * scene state.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Runs MoreGameButton as the stand-in engine does, on the example's images.
public class MoreGameButtonTests : IDisposable
{
    readonly GameObject m_Object = new("MoreGameButton");
    readonly Image m_Image;
    readonly MoreGameButton m_Button;
    /// <summary>
    /// Event names in the order they fired, so tests can assert both which events fired and their
    /// sequence.
    /// </summary>
    readonly List<string> m_Events = new();

    public MoreGameButtonTests()
    {
        // Set before any frame runs, since the button's images are looked up from this directory
        // only once frames are driven.
        Environment.SetEnvironmentVariable("MORE_GAME_DIR", "MoreGame");
        m_Image = m_Object.AddComponent<Image>();
        m_Button = m_Object.AddComponent<MoreGameButton>();
        foreach (var (name, unityEvent) in new[] { ("down", m_Button.OnMouseDown), ("up", m_Button.OnMouseUp),
            ("click", m_Button.OnMouseClick), ("appear", m_Button.OnMoreGameAppear), ("disappear", m_Button.OnMoreGameDisappear) })
            unityEvent.AddListener(() => m_Events.Add(name));
    }

    // Also drops the plugin's queued messages.
    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(m_Object);
        Run(1);
    }

    /// <summary>
    /// Null when the button built no Icon child, which the small variant relies on.
    /// </summary>
    Image Icon => m_Object.transform.Find("Icon")?.GetComponent<Image>();

    static void Run(int frames)
    {
        // Each frame advances 0.1 seconds, so Run(61) covers about 6.1 seconds.
        for (int i = 0; i < frames; i++)
            UnityPlayer.Update(0.1f);
    }

    [Theory]
    [InlineData(true, 165)]
    [InlineData(false, 60)]
    public void StartHidesTheButtonAndPlacesItBottomRight(bool retainBannerHeight, float y)
    {
        m_Button.retainBannerHeight = retainBannerHeight;
        m_Button.offset = new Vector2(5, 5);
        Run(1);
        Assert.False(m_Image.raycastTarget);
        // Both alphas must be zero for the sum to be zero, since alpha is never negative.
        Assert.Equal(0, m_Image.color.a + Icon.color.a);
        Assert.Equal(new Vector2(1, 0), m_Image.rectTransform.anchorMin);
        Assert.Equal(new Vector2(-55, y), m_Image.rectTransform.anchoredPosition);
    }

    [Theory]
    [InlineData(false, 120)]
    [InlineData(true, 80)]
    public void ShowsItsOwnImageAtHalfSize(bool isSmall, float width)
    {
        m_Button.isSmall = isSmall;
        Run(3);
        Assert.True(m_Image.raycastTarget);
        Assert.Equal(Color.white, m_Image.color);
        Assert.Equal(new Vector2(width, width / 2), m_Image.rectTransform.sizeDelta);
        Assert.Equal(isSmall, Icon == null);
    }

    [Fact]
    public void WithoutImagesItStaysHiddenAndIgnoresTaps()
    {
        // Overrides the constructor's directory before the first frame, so the button finds no
        // images.
        Environment.SetEnvironmentVariable("MORE_GAME_DIR", "none");
        Run(10);
        m_Button.OnPointerDown(null);
        m_Button.OnPointerUp(null);
        m_Button.OnPointerClick(null);
        Assert.Equal(0, m_Image.color.a);
        Assert.Empty(m_Events);
    }

    [Fact]
    public void TurnsTheIconsWithAFadeAndWrapsRound()
    {
        Run(3);
        Assert.Equal(50, Icon.rectTransform.sizeDelta.x);
        // After 3 + 61 frames the first icon has faded fully out; 6 more frames bring the next
        // app's icon, 40 wide, back to full alpha.
        Run(61);
        Assert.Equal(0, Icon.canvasRenderer.GetAlpha());
        Run(6);
        Assert.Equal(1, Icon.canvasRenderer.GetAlpha());
        Assert.Equal(40, Icon.rectTransform.sizeDelta.x);
        Run(65);
        Assert.Equal(30, Icon.rectTransform.sizeDelta.x);
        // A repeated message restarts the turn.
        PluginManager.Instance.moreGame.refresh();
        // After the refresh message, 65 frames land back on the first icon's width of 50 rather
        // than advancing to the next.
        Run(65);
        Assert.Equal(50, Icon.rectTransform.sizeDelta.x);
    }

    [Fact]
    public void AnEmptyIconFallsBackToTheFirstAppIcon()
    {
        // Sorts after icon1.png, so it stands for the second app.
        File.WriteAllBytes("MoreGame/icon1_failed.png", []);
        Run(3);
        Sprite first = Icon.sprite;
        Run(67);
        // Deleted before asserting, so a failed assertion never leaves the empty file for later
        // tests.
        File.Delete("MoreGame/icon1_failed.png");
        Assert.NotSame(first, Icon.sprite);
        Assert.Equal(50, Icon.rectTransform.sizeDelta.x);
    }

    [Fact]
    public void PressTintsGrayAndReleaseWhite()
    {
        Run(3);
        m_Button.OnPointerDown(null);
        Assert.Equal(Color.gray, m_Image.color);
        m_Button.OnPointerUp(null);
        Assert.Equal(Color.white, m_Image.color);
        Assert.Equal(["down", "up"], m_Events);
    }

    [Fact]
    public void ClickPlaysTheSoundAndOpensTheView()
    {
        m_Object.AddComponent<Camera>();
        m_Button.clickSound = new AudioClip { name = "click.wav" };
        Run(3);
        TextWriter console = Console.Out;
        StringWriter output = new();
        Console.SetOut(output);
        m_Button.OnPointerClick(null);
        // Output is restored before the asserts, so a failure doesn't leave Console redirected.
        Console.SetOut(console);
        Assert.Equal("Playing sound click.wav\nMore games view opened (type 2)\n", output.ToString());
        Assert.Equal(["click"], m_Events);
    }

    [Fact]
    public void RelaysTheViewAppearingAndGoing()
    {
        Run(3);
        m_Button.OnPointerClick(null);
        // One more frame lets the view's appear and disappear messages reach the button.
        Run(1);
        Assert.Equal(["click", "appear", "disappear"], m_Events);
    }

    [Fact]
    public void DestroyFreesTheTextures()
    {
        Run(3);
        Texture2D buttonTexture = m_Image.sprite.texture;
        Texture2D iconTexture = Icon.sprite.texture;
        UnityEngine.Object.DestroyImmediate(m_Object);
        // A destroyed UnityEngine.Object converts to false, so this holds only if both textures
        // were destroyed.
        Assert.False(buttonTexture || iconTexture);
    }
}

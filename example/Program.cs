// Does the engine's part for one MoreGameButton: 21 s of 0.1 s frames, enough for the icons to wrap
// round, and one tap once it shows.
using UnityEngine;
using UnityEngine.UI;

new GameObject("Main Camera").AddComponent<Camera>();
GameObject buttonObject = new GameObject("MoreGameButton");
Image image = buttonObject.AddComponent<Image>();
MoreGameButton button = buttonObject.AddComponent<MoreGameButton>();
button.isSmall = args.Length > 0 && args[0] == "small";
button.clickSound = new AudioClip { name = "click.wav" };
foreach (var (name, unityEvent) in new[] { ("OnMouseDown", button.OnMouseDown), ("OnMouseUp", button.OnMouseUp),
    ("OnMouseClick", button.OnMouseClick), ("OnMoreGameAppear", button.OnMoreGameAppear), ("OnMoreGameDisappear", button.OnMoreGameDisappear) })
    unityEvent.AddListener(() => Console.WriteLine(name));

for (int frame = 1; frame <= 210; frame++)
{
    // The event system taps it once, as it turns into a raycast target.
    bool tap = !image.raycastTarget;
    UnityPlayer.Update(0.1f);
    if (tap && image.raycastTarget)
    {
        button.OnPointerDown(null);
        button.OnPointerUp(null);
        button.OnPointerClick(null);
    }
    if (frame % 10 == 1)
    {
        RectTransform icon = buttonObject.transform.Find("Icon") as RectTransform;
        Console.WriteLine($"{frame / 10.0} s: {(image.color.a > 0 ? "shown" : "hidden")} at {image.rectTransform.anchoredPosition}, size {image.rectTransform.sizeDelta}, " + (icon ? "icon " + icon.sizeDelta : "no icon"));
    }
}

Texture2D texture = image.sprite?.texture;
UnityEngine.Object.DestroyImmediate(buttonObject);
Console.WriteLine("Destroyed: the button's texture is " + (texture ? "still held" : "freed"));

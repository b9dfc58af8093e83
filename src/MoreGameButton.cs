/*
 * A Unity UI component that shows a "more games" button whose artwork comes from local image files
 * reported by PluginManager.Instance.moreGame. Start passes this GameObject's name to that object,
 * asks it to refresh and hides the Image by making it transparent and not clickable. In the
 * non-small mode, Start also anchors the button to the bottom-right corner and creates a child
 * "Icon" Image. When the download-finished handler runs, the button artwork is loaded through
 * LoadAndReplaceImage, and in the non-small mode ChangeIcons rotates app icons on the child about
 * every six seconds. The pointer handlers do nothing until a sprite has loaded, and OnDestroy
 * frees the sprites and textures held by both images.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
[RequireComponent(typeof(Image))]
public class MoreGameButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    #region ........... Settings ...........

    [Header("<<Setting>>")]
    [SerializeField]
    protected internal bool isSmall = false;

    [SerializeField]
    protected internal AudioClip clickSound = null;

    [SerializeField]
    protected internal Material material = null;

    [SerializeField]
    protected internal bool retainBannerHeight = true;

    [SerializeField]
    protected internal Vector2 offset = Vector2.zero;

    [Header("<<Events>>")]
    [SerializeField]
    protected internal bool m_ShowEvents = false;

    #endregion

    public UnityEngine.Events.UnityEvent OnMoreGameAppear;
    public UnityEngine.Events.UnityEvent OnMoreGameDisappear;
    public UnityEngine.Events.UnityEvent OnMouseDown;
    public UnityEngine.Events.UnityEvent OnMouseUp;
    public UnityEngine.Events.UnityEvent OnMouseClick;

    Image m_Image = null;
    Image m_childImage = null;

    void Start()
    {
        PluginManager.Instance.moreGame.setGameObjectNameForMGM(this.gameObject.name);
        PluginManager.Instance.moreGame.refresh();
        m_Image = GetComponent<Image>();
        // Until a sprite loads, the button is invisible and ignores raycasts, so it cannot be seen
        // or pressed; the load callbacks turn both back on.
        m_Image.raycastTarget = false;
        m_Image.color = new Color(1, 1, 1, 0);

        // The large variant pins to the bottom-right corner, sitting 160 units up with
        // retainBannerHeight and 55 without, plus offset; for example, offset (10, 0) with
        // retainBannerHeight gives (-50, 160).
        if (!isSmall)
        {
            m_Image.rectTransform.anchorMin = new Vector2(1, 0);
            m_Image.rectTransform.anchorMax = new Vector2(1, 0);
            if (retainBannerHeight)
            {
                m_Image.rectTransform.anchoredPosition = new Vector2(-60, 160) + offset;
            }
            else
            {
                m_Image.rectTransform.anchoredPosition = new Vector2(-60, 55) + offset;
            }

            // The child Icon image shows the rotating app icon and starts with the parent's
            // transparent color.
            GameObject imgGame = new GameObject("Icon");
            m_childImage = imgGame.AddComponent<Image>();
            imgGame.transform.SetParent(m_Image.transform);
            m_childImage.raycastTarget = false;
            m_childImage.color = m_Image.color;
            m_childImage.material = material;
            // SetParent keeps world scale by default, so the local scale is reset to one
            // afterwards.
            m_childImage.transform.localScale = Vector3.one;
            (imgGame.transform as RectTransform).anchoredPosition = new Vector2(0, 17);
        }
    }

    private int m_iconIndex = 0;
    private IEnumerator m_changeIcons = null;
    /// <summary>
    /// The string argument is unused. Any running icon cycle is stopped before a new one starts, so
    /// repeated notifications do not stack cycles.
    /// </summary>
    void OnMoreGameDownloadImagesFinished(string message)
    {
        UpdateButtonTexture();
        if (!isSmall)
        {
            if (m_changeIcons != null)
                this.StopCoroutine(m_changeIcons);
            this.StartCoroutine(m_changeIcons = ChangeIcons());
        }
    }

    void OnMoreGameDidAppear(string message)
    {
        OnMoreGameAppear.Invoke();
    }

    void OnMoreGameDidDisappear(string message)
    {
        OnMoreGameDisappear.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_Image.sprite)
        {
            // The button is tinted gray while pressed and set back to white on release; neither
            // happens before a sprite exists.
            m_Image.color = Color.gray;
            OnMouseDown.Invoke();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_Image.sprite)
        {
            m_Image.color = Color.white;
            OnMouseUp.Invoke();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_Image.sprite)
        {
            if (clickSound && Camera.main)
            {
                AudioSource.PlayClipAtPoint(clickSound, Camera.main.transform.position);
            }
            OnMouseClick.Invoke();
            PluginManager.Instance.moreGame.show(2);
        }
    }

    private void UpdateButtonTexture()
    {
        if (isSmall)
        {
            string imagePath = PluginManager.Instance.moreGame.getSmallButtonImagePath();
            if (string.IsNullOrEmpty(imagePath))
                return;

            imagePath = "file://" + imagePath.Replace("//", "/");
            this.StartCoroutine(LoadAndReplaceImage(imagePath, m_Image, () =>
            {
                if (m_Image.sprite)
                {
                    m_Image.raycastTarget = true;
                    m_Image.color = Color.white;
                }
            }));
        }
        else
        {
            string imagePath = PluginManager.Instance.moreGame.getButtonImagePath();
            if (string.IsNullOrEmpty(imagePath))
                return;

            imagePath = "file://" + imagePath.Replace("//", "/");
            // The callback also runs after a failed load, so it checks for a sprite before showing
            // the button.
            this.StartCoroutine(LoadAndReplaceImage(imagePath, m_Image, () =>
            {
                if (m_Image.sprite)
                {
                    m_Image.raycastTarget = true;
                    m_Image.color = Color.white;
                }
            }));
        }
    }

    private IEnumerator ChangeIcons()
    {
        List<string> icons = PluginManager.Instance.moreGame.getIconsPath();
        // A null or empty list ends the coroutine without scheduling another cycle.
        if (icons != null && icons.Count > 0)
        {
            // The index wraps to 0 once it passes the end, including when the list has shrunk
            // since the last cycle.
            if (m_iconIndex >= icons.Count)
                m_iconIndex = 0;

            string appIconPath = icons[m_iconIndex];
            if (string.IsNullOrEmpty(appIconPath))
                appIconPath = PluginManager.Instance.moreGame.getFirstAppIconPath();

            // If the button artwork is still missing, another load is started here without waiting
            // for it to finish.
            if (m_Image.sprite == null)
            {
                string imagePath = PluginManager.Instance.moreGame.getButtonImagePath();
                if (!string.IsNullOrEmpty(imagePath))
                {
                    imagePath = "file://" + imagePath.Replace("//", "/");
                    this.StartCoroutine(LoadAndReplaceImage(imagePath, m_Image, () =>
                    {
                        if (m_Image.sprite)
                        {
                            m_Image.raycastTarget = true;
                            m_Image.color = Color.white;
                        }
                    }));
                }
            }

            // The current icon fades out over 0.3 s before the next one loads, but only once the
            // button sprite exists.
            if (m_Image.sprite != null)
            {
                m_childImage.CrossFadeAlpha(0, 0.3f, true);
                yield return new WaitForSeconds(0.3f);
            }

            // Once loaded, the next icon is made white and faded back in over 0.3 s.
            this.StartCoroutine(LoadAndReplaceImage("file://" + appIconPath, m_childImage, () =>
            {
                if (m_childImage.sprite)
                {
                    m_childImage.color = Color.white;
                    m_childImage.CrossFadeAlpha(1, 0.3f, true);
                }
            }));

            m_iconIndex++;
            // After 6 s a new cycle is started and stored in m_changeIcons so that it can be
            // stopped; with the fade-out, each cycle takes about 6.3 s.
            yield return new WaitForSeconds(6);
            this.StartCoroutine(m_changeIcons = ChangeIcons());
        }
    }

    /// <summary>
    /// On success, any sprite on target is destroyed together with its texture before the swap, so
    /// that sprite is treated as owned here. The new sprite covers the whole texture with a
    /// centered pivot at 100 pixels per unit and is shown at half its native size; for example, a
    /// 200x120 texture gives a 100x60 sizeDelta. Dispose and the callback run whether the load
    /// succeeded or not.
    /// </summary>
    IEnumerator LoadAndReplaceImage(string url, Image target, Action callBack = null)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            Texture2D image = www.textureNonReadable;
            if (image != null)
            {
                if (target.sprite && target.sprite.texture)
                {
                    DestroyImmediate(target.sprite.texture, false);
                    DestroyImmediate(target.sprite, false);
                }
                target.sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                target.SetNativeSize();
                target.rectTransform.sizeDelta = target.rectTransform.sizeDelta / 2f;
            }
        }
        www.Dispose();
        if (callBack != null)
            callBack();
    }

    private void OnDestroy()
    {
        // Coroutines stop first so that no pending load or callback touches the images after their
        // textures are destroyed.
        this.StopAllCoroutines();
        if (m_Image && m_Image.sprite)
        {
            DestroyImmediate(m_Image.sprite.texture, false);
            DestroyImmediate(m_Image.sprite, false);
        }
        if (m_childImage && m_childImage.sprite)
        {
            DestroyImmediate(m_childImage.sprite.texture, false);
            DestroyImmediate(m_childImage.sprite, false);
        }
    }
}

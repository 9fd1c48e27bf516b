/*
 * Singleton-style NGUI controller: Awake stores the instance in a static field and wires the
 * background and skip-button handlers, after which static properties and coroutines act on that
 * instance's panel, skip button and touch flags. Background taps are counted over a short window
 * and reported once through UISystemEvent as a single or double click, subject to the allow flags,
 * while drags are forwarded as they come. Static coroutines capture the screen into a JPEG file
 * with the main panel hidden, and download a texture into a UITexture.
 */
using UnityEngine;
using System.Collections;

public class UISystem : MonoBehaviour
{
    public delegate void UISystemEventDelegate(UIEvent _event);
    public delegate void SkipDelegate();
    public delegate void OnTexLoadEndDelegate(bool success);
    public delegate void OnScreenShotEndDelegate(string file);
    public delegate void OnScreenShotStartDelegate();
    public delegate void OnOverTimeDelegate();

    /// <summary>
    /// Set only in Awake, and every static accessor reads through it, so they need an awoken
    /// instance; a later instance replaces the earlier one.
    /// </summary>
    private static UISystem scope;

    /// <summary>
    /// Seconds between the first background click and the decision of single versus double click.
    /// </summary>
    private float mouseTimerLimit = 0.5f;
    private bool mouseClicksStarted;
    private int mouseClicks;
    private bool _doubleClick;//是否监听
    private bool _singleClick;
    private bool _drag;

    public GameObject background;
    public UIWidget mPanel;
    private static bool canAndroidHidePanel = true;
    private static bool isShotting = false;
    private static int androidHidePanelStick = 0;
    public GameObject skipButton;
    public static UISystem.SkipDelegate OnSkip;
    public static UISystem.OnOverTimeDelegate OnOverTime;

    public static bool AllowDoubleClick
    {
        get { return scope._doubleClick; }
        set { scope._doubleClick = value; }
    }

    public static bool AllowSingleClick
    {
        get { return scope._singleClick; }
        set { scope._singleClick = value; }
    }

    public static bool AllowDrag
    {
        get { return scope._drag; }
        set { scope._drag = value; }
    }

    /// <summary>
    /// Write-only switch that sets all three touch flags to the same value.
    /// </summary>
    public static bool TouchEventActived
    {
        set
        {
            AllowDoubleClick = value;
            AllowSingleClick = value;
            AllowDrag = value;
        }
    }

    public static UISystemEventDelegate UISystemEvent { get; set; }

    void EventListenerInitial()
    {
        UIEventListener.Get(background).onClick = OnBackgroundClick;
        UIEventListener.Get(background).onDrag = OnBackgroundDrag;
    }

    void SkipButtonInitial()
    {
        skipButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnSkipButtonClick"));
    }

    void Awake()
    {
        scope = this;
        EventListenerInitial();
        SkipButtonInitial();
    }

    /// <summary>
    /// Only the first click of a burst schedules the check; later clicks within the window just
    /// raise the count.
    /// </summary>
    void OnBackgroundClick(GameObject geo)
    { 
        mouseClicks++;
        if (mouseClicksStarted)
            return;
        mouseClicksStarted = true;
        Invoke("OnCheckMouseDoubleClick", mouseTimerLimit);
    }

    void OnBackgroundDrag(GameObject geo, Vector2 delta)
    {
        if (_drag && UISystemEvent != null)
        {
            UISystemEvent(UIEvent.Drag);
        }
    }

    void OnSkipButtonClick()
    {
        if (OnSkip != null)
        {
            OnSkip();
        }
    }

    /// <summary>
    /// Three clicks within 0.5 s give mouseClicks 3 and are reported as one DoubleClick; one click
    /// gives SingleClick.
    /// </summary>
    void OnCheckMouseDoubleClick()
    {
        if (mouseClicks > 1)
        {
            if (_doubleClick && UISystemEvent != null)
            {
                UISystemEvent(UIEvent.DoubleClick);
            }
        }
        else if (_singleClick && UISystemEvent != null)
        {
            UISystemEvent(UIEvent.SingleClick);
        }
        // Resetting here opens a new window for the next click.
        mouseClicksStarted = false;
        mouseClicks = 0;
    }

    public static IEnumerator ScreenShot(string path, OnScreenShotEndDelegate OnShotEnd = null, OnScreenShotStartDelegate OnShotStart = null, float quality = 75)
    {
        // A second call while a capture or encode is pending ends at once, with neither callback
        // run.
        if (isShotting)
        {
            yield break;
        }
        isShotting = true;
        MainPanelVisiable = false;
        // Waiting for the end of the frame lets the frame render with the panel at alpha 0 before
        // its pixels are read.
        yield return new WaitForEndOfFrame();

        // Full-screen RGB24 buffer without mipmaps; ReadPixels copies the current render target
        // into it from the bottom-left corner.
        Texture2D cutImage = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        cutImage.ReadPixels(rect, 0, 0, false);
        cutImage.Apply();
        MainPanelVisiable = true;
        // Runs after the pixels are read and the panel is shown again, before encoding starts.
        if (OnShotStart != null)
        {
            OnShotStart();
        }
        JPGEncoder encoder = new JPGEncoder(cutImage, quality);
        // The encoder holds its own copy of the pixels, so the capture is released at once.
        Destroy(cutImage);
        encoder.EncodeAsync(delegate()
        {
            System.IO.File.WriteAllBytes(path, encoder.GetBytes());
            if (OnShotEnd != null)
            {
                OnShotEnd(path);
            }
            // The flag is cleared only once the file is written, so a new capture cannot begin
            // while encoding is still running.
            isShotting = false;
        });
    }

    public static IEnumerator LoadTex(string url, UITexture tex, OnTexLoadEndDelegate OnTexLoadEnd = null)
    {
        WWW www = new WWW(url);
        yield return www;
        // On failure only the callback reports it; a successful download with a null or destroyed
        // tex assigns nothing and runs no callback.
        if (!string.IsNullOrEmpty(www.error))
        {
            if (OnTexLoadEnd != null)
            {
                OnTexLoadEnd(false);
            }
        }
        else if (tex)
        {
            tex.mainTexture = www.texture;
            if (OnTexLoadEnd != null)
            {
                OnTexLoadEnd(true);
            }
        }
    }

    public static bool MainPanelVisiable
    {
        get
        {
            // Exact comparison, so a panel part way through a fade reads as not visible.
            return scope.mPanel.alpha == 1;
        }
        set
        {
            scope.mPanel.alpha = value ? 1 : 0;
        }
    }

    public static void MainPanelFade(bool? forward = null)
    {
        if (forward != null)
        {
            UIRoot.list[0].GetComponent<UIPlayTween>().Play(forward.Value);
            SDK.ActivateHideTitle(forward.Value ? 0 : 1);
        }
        else
        {
            // With no direction given, the tween plays toward the current visibility and the title
            // value is toggled between 0 and 1.
            UIRoot.list[0].GetComponent<UIPlayTween>().Play(MainPanelVisiable);
            int key = SDK.GetTitleStatus();
            if (key == 1)
            {
                SDK.ActivateHideTitle(0);
            }
            else {
                SDK.ActivateHideTitle(1);
            }
        }
    }

    public static bool SkipButtonVisiable
    {
        get
        {
            return scope.skipButton.activeInHierarchy;
        }
        set {
            scope.skipButton.SetActive(value);
        }
    }

    public static bool CanAndroidHidePanel
    {
        get
        {
            // Each read made while hiding is disallowed is counted; the count is exposed through
            // AndroidHidePanelStick.
            if (!canAndroidHidePanel)
                androidHidePanelStick++;
            return canAndroidHidePanel;
        }
        set
        {
            // Any assignment, even of the same value, restarts the count.
            androidHidePanelStick = 0;
            canAndroidHidePanel = value;
        }
    }

    public static int AndroidHidePanelStick
    {
        get
        {
            return androidHidePanelStick;
        }
    }
}

// Stand-in of NGUI, the 2D interface kit: the widgets, buttons, listeners and tweens the scripts use.
// Nothing is drawn; the host sends "OnClick" / "OnDrag" to an object as NGUI's camera would.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
}

public class UILabel : UIWidget
{
    public string text;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class EventDelegate
{
    private readonly MonoBehaviour target;
    private readonly string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null);
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// NGUI's UIButton runs onClick only while isEnabled and sets UIButton.current; this stub runs
    /// every delegate regardless.
    /// </summary>
    void OnClick()
    {
        foreach (EventDelegate d in onClick.ToArray()) d.Execute();
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public VectorDelegate onDrag;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null) onDrag(gameObject, delta);
    }
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    void Awake() { list.Add(this); }

    void OnDestroy() { list.Remove(this); }
}

/// <summary>Plays the fade of its target panel: forward to alpha 0, back to 1, over duration seconds.</summary>
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public float duration = 0.3f;
    private float to = -1f;

    /// <summary>
    /// Here Play only sets a target alpha that Update fades toward; NGUI's UIPlayTween instead
    /// plays the tweeners on its target.
    /// </summary>
    public void Play(bool forward)
    {
        to = forward ? 0f : 1f;
    }

    void Update()
    {
        if (to < 0) return;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        float step = Time.deltaTime / duration;
        w.alpha = Mathf.Clamp(w.alpha + (to > w.alpha ? step : -step), 0f, 1f);
        if (w.alpha == to) to = -1f;
    }
}

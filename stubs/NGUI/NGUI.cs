// Stand-in for the NGUI user-interface library: the widgets keep the state the game sets (text,
// sprite names, colours, button sprites and onClick lists); tweens set their values at once, as
// nothing is drawn. EventDelegate.Execute runs an onClick list as a click does.
using System.Collections.Generic;
using UnityEngine;

public class UIFont : MonoBehaviour { }

public class UISprite : MonoBehaviour
{
    public string spriteName;
}

public class UILabel : MonoBehaviour
{
    public string text;
    public UIFont bitmapFont;
    public Color color = new Color(1f, 1f, 1f, 1f);
    public NGUIText.Alignment alignment;
    public int width;
}

public class UIButton : MonoBehaviour
{
    public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
    public bool isSelected;
}

public class UIGrid : MonoBehaviour { }

public class TweenAlpha : MonoBehaviour
{
    public float from, to, duration, value = 1f;

    public void ResetToBeginning() { value = from; }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        // Unlike NGUI, which samples the end value and disables the tween when the duration is
        // zero or less, this stub always leaves it enabled.
        TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
        tween.duration = duration;
        tween.to = tween.value = alpha;
        tween.enabled = true;
        return tween;
    }
}

public class TweenVolume : MonoBehaviour
{
    public float duration, value = 1f;

    public static TweenVolume Begin(GameObject go, float duration, float targetVolume)
    {
        // No AudioSource is touched: NGUI's TweenVolume drives the volume of the AudioSource on
        // the object, while this stub only stores the target.
        TweenVolume tween = go.GetComponent<TweenVolume>() ?? go.AddComponent<TweenVolume>();
        tween.duration = duration;
        tween.value = targetVolume;
        tween.enabled = true;
        return tween;
    }
}

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;

    public EventDelegate(Callback callback) { this.callback = callback; }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    public static void Execute(List<EventDelegate> list)
    {
        // NGUI's Execute also drops one-shot delegates after they run; this stub has no such flag
        // and keeps every entry.
        foreach (EventDelegate d in new List<EventDelegate>(list)) d.callback();
    }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

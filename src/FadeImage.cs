using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen cutout image driven by Range: 0 leaves the screen open and 1 covers it, through the
/// image's alpha.
/// </summary>
public class FadeImage : Image, IFade
{
    [SerializeField]
    float _range;

    public float Range
    {
        get
        {
            return _range;
        }
        set
        {
            _range = Mathf.Clamp01(value);
            color = new Color(color.r, color.g, color.b, _range);
        }
    }
}

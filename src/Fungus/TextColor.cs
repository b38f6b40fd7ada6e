/*
 * Names four text color options: default, visibility, alpha or full color.
 */
using UnityEngine;

namespace Fungus
{
    public enum TextColor
    {
        Default,
        SetVisible,
        SetAlpha,
        SetColor
    }
}

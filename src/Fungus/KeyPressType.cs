/*
 * Names three kinds of key press: down, up and repeating.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fungus
{
    public enum KeyPressType
    {
        KeyDown,
        KeyUp,
        KeyRepeat
    }
}

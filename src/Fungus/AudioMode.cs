using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Different audio effects that can be played when displaying text.
    /// </summary>
    public enum AudioMode
    {
        /// <summary> Play repeating beep sound while text is being displayed. </summary>
        Beeps = 0,
        /// <summary> Play a sound effect whenever a new letter is displayed. </summary>
        SoundEffect = 1
    }
}

/*
 * Names five audio actions: play once, play, pause or stop a loop, and change volume.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fungus
{
    public enum ControlAudioType
    {
        PlayOnce,
        PlayLoop,
        PauseLoop,
        StopLoop,
        ChangeVolume
    }
}

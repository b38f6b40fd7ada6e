using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Interface for listening to writer events
    /// </summary>
    public interface IWriterListener
    {
        /// <summary>
        /// Input has been received to advace the text
        /// </summary>
        void OnInput();

        /// <summary>
        /// Writer is starting to write a character or word
        /// </summary>
        /// <param name="audioClip">Sound to play when the character appears.</param>
        void OnStart(AudioClip audioClip);

        /// <summary>
        /// Writer has paused writing (specifying free space at end of visible text box).
        /// </summary>
        void OnPause();

        /// <summary>
        /// Writer has resumed writing (specifying free space at end of visible text box).
        /// </summary>
        void OnResume();

        /// <summary>
        /// Writer has finished writing all and waiting for input
        /// </summary>
        /// <param name="stopAudio">If false, leave the Say audio playing after the Say command ends..</param>
        void OnEnd(bool stopAudio);

        /// <summary>
        /// Writer receives a {G} code.
        /// </summary>
        void OnGlyph();

        /// <summary>
        /// Writer receives a {VO} code.
        /// </summary>
        void OnVoiceover(AudioClip voiceOverClip);
    }
}

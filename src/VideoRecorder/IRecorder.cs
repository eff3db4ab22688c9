/*
 * Defines a video recorder: call Init, then StartRecording with a name, then StopRecording, and
 * finally either SaveRecord or DeleteRecord for that last clip. IsRecording reports whether a
 * capture is running, and MaxVideoLength holds the length limit handed to the capture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VideoRecorder
{
    public interface IRecorder
    {
        /// <summary>
        /// Maximum possible video length
        /// </summary>
        int MaxVideoLength { get; set; }

        bool IsRecording { get; }

        void Init();

        /// <summary>
        /// Start recording with specified name.
        /// </summary>
        /// <param name="name">Video name.</param>
        void StartRecording(string name);

        /// <summary>
        /// Stop recording.
        /// </summary>
        void StopRecording();

        /// <summary>
        /// Save last recorded video.
        /// </summary>
        void SaveRecord();

        /// <summary>
        /// Delete last recorded video.
        /// </summary>
        void DeleteRecord();
    }
}

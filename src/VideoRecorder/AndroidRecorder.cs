/*
 * Records what a camera renders by creating an openGLCapture on StartRecording, feeding it every
 * rendered frame from OnPostRender, and stopping it on StopRecording. SaveRecord or DeleteRecord
 * then hands the clip to the capturer for export or removal, drops the capturer and deletes the
 * temporary .mp4 under persistentDataPath/Movies. Init must run first: it copies maxVideoLength
 * into MaxVideoLength and configures the camera through a ConfigRecordCamera that must sit on the
 * same GameObject.
 */
using UnityEngine;
using System;
using System.IO;

namespace VideoRecorder
{
    [RequireComponent(typeof(Camera))]
    public class AndroidRecorder : MonoBehaviour, IRecorder
    {
        /// <summary>
        /// Camera from wich make video record. Need be setted in inspector or in code.
        /// </summary>
        [SerializeField]
        Camera recordCamera;

        /// <summary>
        /// AndroidVideo capturer.
        /// </summary>
        openGLCapture capturer;

        /// <summary>
        /// Config of capture camera:
        /// set right texture from videoWaterMark and setup it orientation for  PreviewSave
        /// 
        /// </summary>
        ConfigRecordCamera config;
        /// <summary>
        /// Name of current recorded video.
        /// </summary>
        string videoName;

        /// <summary>
        /// Maximum possible video length
        /// </summary>
        public int MaxVideoLength { get; set; }

        /// <summary>
        /// This inspector value is copied into MaxVideoLength by Init, and until then the property
        /// stays 0.
        /// </summary>
        [SerializeField]
        int maxVideoLength = 20;
        /// <summary>
        /// Are we recording?
        /// </summary>
        /// <value><c>true</c> if is recording; otherwise, <c>false</c>.</value>
        public bool IsRecording { get; protected set; }

        public void Init()
        {
            recordCamera = recordCamera ?? GetComponent<Camera>();
            MaxVideoLength = this.maxVideoLength;
            config = GetComponent<ConfigRecordCamera>();
            config.ConfigCamera();
        }

        /// <summary>
        /// Start recording with specified name.
        /// </summary>
        /// <param name="name">Video name.</param>
        public void StartRecording(string name)
        {
            recordCamera = recordCamera ?? GetComponent<Camera>();
            videoName = name;

            // A call made while already recording is ignored, and so is a call when no camera can
            // be found.
            if (!IsRecording && recordCamera != null)
            {
                try
                {
                    //set in inspector RecordingCamera check box! 
                    recordCamera.enabled = true;
                    capturer = new openGLCapture(recordCamera);
                    capturer.InitCapture();
                    capturer.StartCapture(MaxVideoLength, videoName, true);
                    IsRecording = true;
                }
                catch (Exception ex)
                {
                    // If any capture step throws, the camera is switched off again and IsRecording
                    // stays false, so a later StartRecording can try again.
                    Debug.LogError("ANDROID: Error starting capture: " + ex);
                    recordCamera.enabled = false;
                }
            }
        }

        /// <summary>
        /// Stop recording.
        /// </summary>
        public void StopRecording()
        {
            // The camera's video transform is reset on every stop, even when nothing was
            // recording.
            config.resetVideoTransform();
            if (capturer != null && IsRecording)
            {
                capturer.StopCapture();
            }
            else
            {
                if (capturer == null)
                {
                    Debug.LogWarning("ANDROID: ------- capturer is null!!!!!");
                }
                if (!IsRecording)
                {
                    Debug.LogWarning("ANDROID: ------ Stopped recording but IsRecording = false!!!!!");
                }
            }
            // These run in every branch, so after any stop the camera is off and IsRecording is
            // false.
            recordCamera.enabled = false;
            IsRecording = false;
        }

        public void SaveRecord()
        {
            capturer.ExportVideoFile(videoName);
            // Clearing the capturer means the next StartRecording builds a fresh one, so each
            // recording supports exactly one SaveRecord or DeleteRecord.
            capturer = null;
            DeleteTempVideo();
        }

        public void DeleteRecord()
        {
            capturer.RemoveLastCapture();
            capturer = null;
            DeleteTempVideo();
        }

        void DeleteTempVideo()
        {
			// For a videoName of "VideoA" this is persistentDataPath + "/Movies/VideoA.mp4". A
			// file that does not exist is skipped.
			string path = string.Format("{0}/Movies/{1}{2}", Application.persistentDataPath, videoName, ".mp4");
			if(File.Exists(path)) {
				File.Delete(path);
			}
  
        }
        /// <summary>
        /// Unity calls this after the camera on this object renders, so frames reach the capturer
        /// only while IsRecording is set and a capturer exists.
        /// </summary>
        void OnPostRender()
        {
            if (IsRecording && null != capturer)
            {
                capturer.PostFrame();
            }
        }
    }
}

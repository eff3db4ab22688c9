/*
 * Static relay points between game code and the Windows Phone host project for printing, sharing
 * and screen recording. Each feature pairs a public delegate field, which the host assigns, with a
 * method that the game calls. That method invokes the delegate with the given names and does
 * nothing when no delegate is assigned.
 */
using System;
using UnityEngine;

public class WindowsStatic
{
    #region Printing Methods

    // Delegate for Printing settings 
    public delegate void ShowPrintingOptions(string filePath, string fileName);

    /// <summary>
    /// You have to subscribe to this event in your Windows Phone project and invoke 
    /// the native Printing Options to show and print
    /// the file specified here
    /// </summary>
    public static ShowPrintingOptions PrintUI;

    /// <summary>
    /// This method will be called from your Unity Project when you need to show the 
    /// Printing Settings to print the specified file.
    /// </summary>
    /// <param name="filePath">Path of the file to print</param>
    public static void FirePrintUI(string filePath, string fileName)
    {
        // The field is null until assigned; a multicast delegate runs every handler in order, and
        // any exception reaches the caller.
        if (PrintUI != null)
            PrintUI(filePath, fileName);
    }

    #endregion


    #region Sharing Methods

    // Delegate for Sharing settings 
    public delegate void ShowSharingOptions(string fileName);

    /// <summary>
    /// You have to subscribe to this event in your Windows Phone project and invoke 
    /// the native Sharing Charm to show the 
    /// native Windows sharing settings.
    /// </summary>
    public static ShowSharingOptions CallSharingUI;

    /// <summary>
    /// This method will be called from your Unity Project when you need to show the 
    /// Sharing Settings to share the image specified here.
    /// </summary>
    /// <param name="imageFileName">Name of the file to share</param>
    public static void FireSharingOptions(string imageFileName)
    {
        // The file name is the only argument passed on; with no subscriber the request is dropped
        // silently.
        if (CallSharingUI != null)
            CallSharingUI(imageFileName);
    }

    #endregion

    #region Screen Recording Methods
    /// <summary>
    /// Starts false, and neither recording method changes it.
    /// </summary>
    public static bool IsRecordingInWP = false;

    // Delegate for starting screen recording process in windows phone 
    public delegate void StartScreenRecording(string videoName);

    /// <summary>
    /// You have to subscribe to this event in your Windows Phone project and begin
    /// the screen recording process in the subscribing method here
    /// </summary>
    public static StartScreenRecording StartRecording;

    /// <summary>
    /// You will be able to call this method when you need to start the screen
    /// recording. This method will pass the activation to the subscriber of the
    /// "StartRecording" event.
    /// </summary>
    /// <param name="videoName">Name os the file with which you need to save the video</param>
    public static void StartScreenRecordingWP81(string videoName)
    {
        // The call is synchronous, so the game waits until the host handler returns.
        if (StartRecording != null)
        {
            StartRecording(videoName);
        }
    }

    // Delegate for stopping screen recording process in windows phone 
    public delegate void StopScreenRecording();

    /// <summary>
    /// You have to subscribe to this event in your Windows Phone project and stop
    /// the screen recording process
    /// </summary>
    public static StopScreenRecording StopRecording;

    /// <summary>
    /// You will be able to call this method when you need to stop the screen
    /// recording process. This method will relay the call to the subscriber of
    /// the "StopRecording" event.
    /// </summary>
    public static void StopScreenRecordingWP81()
    {
        // With no subscriber the stop request is dropped silently.
        if (StopRecording != null)
            StopRecording();
    }

    #endregion

}

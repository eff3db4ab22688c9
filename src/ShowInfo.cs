/*
 * Writes the local rotations of five assigned objects and of the video source into a label every
 * frame, as on-screen debug text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowInfo : MonoBehaviour
{

    public Text label;
    public GameObject MainCamera;
    public GameObject RecordCamera;
    public GameObject LastCamera;
    public GameObject FirstModel;
    public GameObject SecondModel;
    private GameObject VideoSource;


    // Use this for initialization
    void Start()
    {
        StartCoroutine(FindVideoSource());
    }

    // Update is called once per frame
    void Update()
    {
        // Until the video source is found its line reads "null"; the other five objects must be
        // assigned, or reading their transforms throws.
        label.text = "MainCamera: " + MainCamera.transform.localRotation.eulerAngles
                     + "\nRecordCamera: " + RecordCamera.transform.localRotation.eulerAngles
                     + "\nLastCamera: " + LastCamera.transform.localRotation.eulerAngles
                     + "\nFirstModel: " + FirstModel.transform.localRotation.eulerAngles
                     + "\nSecondModel: " + SecondModel.transform.localRotation.eulerAngles
                     + "\nVideoSource: " + (VideoSource != null ? string.Empty + VideoSource.transform.localRotation.eulerAngles : "null");
    }

    IEnumerator FindVideoSource()
    {
        // Polls by name every 0.2 seconds until an active object with that name exists, then
        // stops.
        while (VideoSource == null)
        {
            VideoSource = GameObject.Find("Video source 0");
            yield return new WaitForSeconds(0.2f);
        }
        yield return null;
    }
}

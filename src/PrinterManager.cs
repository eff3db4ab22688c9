using System;
using System.IO;
using UnityEngine;

public class PrinterManager {
    public static void PrintImage(string pathToImage, string fileName = null) {
        if (File.Exists(pathToImage)) {
            Debug.Log("PathToImage: " + pathToImage);
#if UNITY_ANDROID
            try {
                var plugin = new PluginBindingsAndroid();
                plugin.PrintImage(pathToImage);
            }
            catch (Exception e) {
                Debug.LogError("Error running PrinterManager. " + e.Message);
            }
#endif
        }
        else {
            Debug.LogError("Error running PrinterManager. File Not Found.");
        }
    }
}

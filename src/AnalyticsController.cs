/*
 * Forwards three game events to Unity Analytics as custom events: tutorial completed, tutorial
 * skipped and page scanned. Any other event type is ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsController : MonoBehaviour
{
    private void Start()
    {
        // The subscription is made in Start and removed in OnDisable.
        GameEventManager.OnGameEvent += HandleOnGameEvent;
    }

    private void OnDisable()
    {
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

    private void HandleOnGameEvent(GameEvent gEvent)
    {
        Dictionary<string, object> analyticsEvent = null;

        switch (gEvent.Type)
        {
            case GameEventType.TutorialCompleted:
                {
                    string eventName = "Tutorial Completed";
                    analyticsEvent = new Dictionary<string, object>();
                    // Tutorial events carry the menu name string as context.
                    analyticsEvent.Add("tutorial", (string)gEvent.Context);
                    Analytics.CustomEvent(eventName, analyticsEvent);
                    break;
                }

            case GameEventType.PageScanned:
                {
                    string eventName = "PageScanned";
                    analyticsEvent = new Dictionary<string, object>();
                    // PageScanned context is a ColorPageDefinition, and its bundle filename is
                    // reported.
                    analyticsEvent.Add("page", ((ColorPageDefinition)gEvent.Context).BundleFilename);
                    Analytics.CustomEvent(eventName, analyticsEvent);
                    break;
                }

            case GameEventType.TutorialSkipped:
                {
                    string eventName = "Tutorial Skipped";
                    analyticsEvent = new Dictionary<string, object>();
                    analyticsEvent.Add("tutorial", (string)gEvent.Context);
                    Analytics.CustomEvent(eventName, analyticsEvent);
                    break;
                }
        }
    }
}

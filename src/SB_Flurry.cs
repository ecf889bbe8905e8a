using System.Collections.Generic;
using ValnoNor;
using UnityEngine;

/// <summary>
/// This class wraps the Flurry analytics calls for the Android store builds.
/// </summary>
public class SB_Flurry : MonoBehaviour
{
    #region Flurry API Keys

    // Android
    private const string FLURRY_API_ANDROID_GOOGLE = "YOUR_FLURRY_ANDROID_GOOGLE_API_KEY";
    private const string FLURRY_API_ANDROID_AMAZON = "YOUR_FLURRY_ANDROID_AMAZON_API_KEY";

    // iOS
    /// <summary>
    /// The iOS key is declared but every call in this class goes through FlurryAndroid.
    /// </summary>
    private const string FLURRY_API_IOS = "YOUR_FLURRY_IOS_API_KEY";

    #endregion
    
    // When true, analytics are enabled in the application
    private static bool TRACKING_ENABLED = true;

    /// <summary>
    /// When true allows logging
    /// </summary>
    private static bool TrackingEnabled()
    {
        // All three conditions must hold; a PLATFORM_ID of -1 or below means no store is set, so
        // every public call here returns without contacting Flurry.
        if (Application.internetReachability != NetworkReachability.NotReachable &&
                TRACKING_ENABLED &&
                (SB_Globals.PLATFORM_ID > -1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts logging this session.
    /// </summary>
    public static void StartSession()
    {
        // Reachability is checked per call, so a session started offline is never opened even if
        // the device reconnects before events are logged.
        if (!TrackingEnabled()) return;

        Debug.LogWarning("*****************************************");
        Debug.LogWarning("[SB_Flurry] StartSession()");
        Debug.LogWarning("*****************************************");

        // Android (1 = Google Play)
        if (SB_Globals.PLATFORM_ID == 1)
        {
            Debug.LogWarning("GOOGLE TRACKING");
            // The session key decides which store's Flurry project receives all later events, so
            // StartSession must run before any logEvent call.
            FlurryAndroid.onStartSession(FLURRY_API_ANDROID_GOOGLE, false, false);
        }
        else
        {
            Debug.LogWarning("AMAZON TRACKING");
            // Any store id other than 1 falls through to the Amazon key, including ids that are
            // not Amazon.
            FlurryAndroid.onStartSession(FLURRY_API_ANDROID_AMAZON, false, false);
        }
    }

    /// <summary>
    /// Optionaly save the number of times a user takes a defined action. Timed event logging is optional.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="isTimed">True if should timed.</param>
    public static void logEvent(string eventName, bool isTimed = false)
    {
        if (!TrackingEnabled()) return;

        Debug.LogWarning("*****************************************");
        Debug.LogWarning("[SB_Flurry] LogEvent " + eventName + ", isTimed: " + isTimed);
        Debug.LogWarning("*****************************************");

        // Android
        FlurryAndroid.logEvent(eventName, isTimed);
    }

    /// <summary>
    /// Log an event and include a data payload.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="parameters">Parameters.</param>
    /// <param name="isTimed">True if should timed.</param>
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
    {
        if (!TrackingEnabled()) return;

        Debug.LogWarning("*****************************************");
        Debug.LogWarning("[SB_Flurry] LogEvent (with params) " + eventName + ", isTimed: " + isTimed);
        Debug.LogWarning("*****************************************");

        // Android
        FlurryAndroid.logEvent(eventName, parameters, isTimed);
    }

    /// <summary>
    /// Call when a timed event should be ended.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    public static void endTimedEvent(string eventName)
    {
        // If tracking turns off between logEvent(isTimed: true) and this call, the timed event is
        // left open on the Flurry side.
        if (!TrackingEnabled()) return;

        // Android
        FlurryAndroid.endTimedEvent(eventName);
    }

    /// <summary>
    /// Call when a timed event should be ended.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="parameters">Parameters.</param>
    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        if (!TrackingEnabled()) return;

        // Android
        FlurryAndroid.endTimedEvent(eventName, parameters);
    }

    /// <summary>
    /// Use to call onEndSession() for targets that need it, such as Android.
    /// </summary>
    public static void endSession()
    {
        // Skipped when offline, so a session opened while online may never be explicitly ended
        // here.
        if (!TrackingEnabled()) return;

        // Android
        FlurryAndroid.onEndSession();
    }
}

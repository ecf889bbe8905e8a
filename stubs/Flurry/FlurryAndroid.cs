// Stand-in for the Flurry analytics Android plug-in: an analytics service is not rebuilt here, so each call is
// printed and nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

public static class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool a, bool b) { Console.WriteLine("[flurry] session started with " + apiKey); }

    public static void logEvent(string eventName, bool isTimed) { Console.WriteLine("[flurry] event " + eventName + (isTimed ? " timed" : "")); }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        Console.WriteLine("[flurry] event " + eventName + " " + Format(parameters) + (isTimed ? " timed" : ""));
    }

    public static void endTimedEvent(string eventName) { Console.WriteLine("[flurry] end " + eventName); }

    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        Console.WriteLine("[flurry] end " + eventName + " " + Format(parameters));
    }

    public static void onEndSession() { Console.WriteLine("[flurry] session ended"); }

    static string Format(Dictionary<string, string> parameters) =>
        "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
}

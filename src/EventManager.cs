using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Named game events ("NewGame", "Pause", "UnPause", "Revive", "GameOver", "Localize"). Listeners
/// are called in the order they started listening.
/// </summary>
public static class EventManager
{
    private static Dictionary<string, UnityAction> events = new Dictionary<string, UnityAction>();

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityAction current;
        events.TryGetValue(eventName, out current);
        events[eventName] = current + listener;
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        UnityAction current;
        if (events.TryGetValue(eventName, out current))
            events[eventName] = current - listener;
    }

    public static void TriggerEvent(string eventName)
    {
        UnityAction current;
        // The listeners at the time of the call run, even if one of them stops or starts listening.
        if (events.TryGetValue(eventName, out current) && current != null)
            current();
    }
}

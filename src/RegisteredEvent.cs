using System;

/// <summary>
/// One handler a script registered under an event name, kept so it can be removed again.
/// </summary>
public class RegisteredEvent
{
    public readonly string eventName;
    public readonly Action<EventParamsInfo> eventAction;

    public RegisteredEvent(string eventName, Action<EventParamsInfo> eventAction)
    {
        this.eventName = eventName;
        this.eventAction = eventAction;
    }
}

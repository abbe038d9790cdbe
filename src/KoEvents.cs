using System;
using System.Collections.Generic;
using UnityEngine;

//this implementation allows you to register a listener to an enventName and also the script reference.. That way when the script gets
// destroyed you can check all the eventnames registered to that script and remove the events... that way the dispatcher will
// no longer call an eventListener for a script that does not exit anymore..
// you can also change this functionality so you can remove the listeners by passing the eventname..
public class KoEvents
{
    //place to store the events
    static Dictionary<string, Action<EventParamsInfo>> eventListeners = new Dictionary<string, Action<EventParamsInfo>>();
    /// <summary>
    /// Records what each script registered so all of its handlers can be removed at once. A script
    /// stays referenced here until it is removed.
    /// </summary>
    static Dictionary<KoEventListener, List<RegisteredEvent>> registeredListenersByScript = new Dictionary<KoEventListener, List<RegisteredEvent>>();

    public static void Shutdown()
    {
        // Drops every handler and every script record without the per-script removal steps.
        eventListeners.Clear();
        registeredListenersByScript.Clear();
    }

    //function in charge of registering the function to events list
    public static void RegisterEventListener(string eventName, KoEventListener listenerScript, Action<EventParamsInfo> eventListener)
    {
        // Handlers are chained in registration order, and the same delegate registered twice is
        // called twice.
        if(!eventListeners.ContainsKey(eventName))
        {
            eventListeners.Add(eventName, eventListener);
        }      
        else
        {
            eventListeners[eventName] += eventListener;
        }

        if(!registeredListenersByScript.ContainsKey(listenerScript))
        {
            registeredListenersByScript.Add(listenerScript, new List<RegisteredEvent>());
        }

        // Every registration is recorded, duplicates included, so removal subtracts each copy
        // once.
        registeredListenersByScript[listenerScript].Add(new RegisteredEvent(eventName, eventListener)); 
    }

    //loop through out registered event listeners and calls the function
    public static void DispatchEvent(string eventName, params object[] eventParams)
    {
        // An unknown or emptied name does nothing. All handlers receive the same EventParamsInfo.
        if(eventListeners.ContainsKey(eventName) && eventListeners[eventName] != null)
        {
            EventParamsInfo eventArgs = new EventParamsInfo(eventParams);
            // If one handler throws, the ones after it in the chain are not called.
            eventListeners[eventName](eventArgs);
        }      
    }

    // remove listeners by script
    public static void RemoveListener(KoEventListener toRemove)
    {
        if(registeredListenersByScript.ContainsKey(toRemove))
        {
            List<RegisteredEvent> res = registeredListenersByScript[toRemove];

            for (int i = 0; i < res.Count; i++)
            {
                // Subtraction removes the last matching occurrence. An emptied chain has its key
                // dropped, so the name counts as unregistered again.
                eventListeners[res[i].eventName] -= res[i].eventAction;

                if(eventListeners[res[i].eventName] == null)
                {
                    eventListeners.Remove(res[i].eventName);
                }
            }
            
            registeredListenersByScript[toRemove].Clear();
            registeredListenersByScript[toRemove].TrimExcess();
            registeredListenersByScript.Remove(toRemove);
        }      
    }

    //remove listeners by the script and one eventname
    public static void RemoveListener(string eventName, KoEventListener toRemove)
    {
        if(registeredListenersByScript.ContainsKey(toRemove))
        {
            List<RegisteredEvent> res = registeredListenersByScript[toRemove];

            // Walks backwards so RemoveAt does not shift entries still to be visited.
            for(int i = res.Count - 1 ; i >= 0; i--)
            {
                if(res[i].eventName == eventName)
                {
                    eventListeners[res[i].eventName] -= res[i].eventAction;

                    if(eventListeners[res[i].eventName] == null)
                    {
                        eventListeners.Remove(res[i].eventName);
                    }

                    registeredListenersByScript[toRemove].RemoveAt(i);
                }
            }

            // The script's record is dropped only when none of its registrations under other names
            // remain.
            if(registeredListenersByScript[toRemove].Count == 0)
            {
                registeredListenersByScript[toRemove].Clear();
                registeredListenersByScript[toRemove].TrimExcess();
                registeredListenersByScript.Remove(toRemove);
            }
        }       
    }
}

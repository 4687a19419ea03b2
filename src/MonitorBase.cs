/*
 * Registers its GameObject with WorldHost.cs for named world events and keeps each name in a list.
 * CancelMonitorEvent unregisters one name, and OnDestroy unregisters every name still held.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;

public class MonitorBase : MonoBehaviour
{
    /// <summary>
    /// Names are kept even when WorldHost.cs is absent, so this list, not the host, decides what
    /// OnDestroy releases.
    /// </summary>
    List<string> monitorEvents = new List<string>();

    public void MonitorEvent(string eventName)
    {
        monitorEvents.Add(eventName);
        if (WorldHost.cs != null)
        {
            WorldHost.cs.MonitorEvent(eventName, gameObject);
        }
    }

    public void CancelMonitorEvent(string eventName)
    {
        if (WorldHost.cs != null)
        {
            WorldHost.cs.UnMonitorEvent(eventName, gameObject);
        }

        monitorEvents.Remove(eventName);
    }

    public virtual void OnDestroy()
    {
        if (WorldHost.cs != null)
        {
            foreach (string eventName in monitorEvents)
            {
                WorldHost.cs.UnMonitorEvent(eventName, gameObject);
            }
        }
    }
}

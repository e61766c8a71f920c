using System.Collections.Generic;

/// <summary>
/// Tells every listener when something happens.
/// </summary>
public static class Event_Speaker {

    public delegate void DelListener(Event_Trigger trigger, object obj);

    private class Listener {
        public DelListener callback;
        public string id;
    }

    private static List<Listener> listenerList = new List<Listener>();

    /// <summary>
    /// A listener with the same id and the same owner object (none for static methods) is replaced,
    /// so registering again on each scene load keeps one.
    /// </summary>
    public static void Add_Listener(DelListener callback, string id) {
        listenerList.RemoveAll(l => l.id == id && l.callback.Target == callback.Target);
        listenerList.Add(new Listener { callback = callback, id = id });
    }

    /// <summary>
    /// Listeners whose owner object was destroyed are dropped instead of called.
    /// </summary>
    public static void Broadcast(Event_Trigger trigger, object obj = null) {
        listenerList.RemoveAll(l => l.callback.Target is UnityEngine.Object owner && owner == null);
        foreach (Listener listener in listenerList.ToArray()) {
            listener.callback(trigger, obj);
        }
    }

}

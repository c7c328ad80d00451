using System;
using System.Collections.Generic;

/// <summary>
/// Named messages over the MessageCallback delegates (001_02_MessageCenter.cs): listeners of one name share one signature.
/// </summary>
public static class MessageManager
{
    private static readonly Dictionary<string, Delegate> s_Listeners = new Dictionary<string, Delegate>();

    public static void AddListener(string aName, MessageCallback aHandler) { Add(aName, aHandler); }
    public static void AddListener<T>(string aName, MessageCallback<T> aHandler) { Add(aName, aHandler); }
    public static void AddListener<T, U>(string aName, MessageCallback<T, U> aHandler) { Add(aName, aHandler); }
    public static void AddListener<T, U, V>(string aName, MessageCallback<T, U, V> aHandler) { Add(aName, aHandler); }

    public static void RemoveListener(string aName, MessageCallback aHandler) { Remove(aName, aHandler); }
    public static void RemoveListener<T>(string aName, MessageCallback<T> aHandler) { Remove(aName, aHandler); }
    public static void RemoveListener<T, U>(string aName, MessageCallback<T, U> aHandler) { Remove(aName, aHandler); }
    public static void RemoveListener<T, U, V>(string aName, MessageCallback<T, U, V> aHandler) { Remove(aName, aHandler); }

    public static void Broadcast(string aName)
    {
        MessageCallback callback = Get<MessageCallback>(aName);
        if (callback != null)
            callback();
    }

    public static void Broadcast<T>(string aName, T aArg1)
    {
        MessageCallback<T> callback = Get<MessageCallback<T>>(aName);
        if (callback != null)
            callback(aArg1);
    }

    public static void Broadcast<T, U>(string aName, T aArg1, U aArg2)
    {
        MessageCallback<T, U> callback = Get<MessageCallback<T, U>>(aName);
        if (callback != null)
            callback(aArg1, aArg2);
    }

    public static void Broadcast<T, U, V>(string aName, T aArg1, U aArg2, V aArg3)
    {
        MessageCallback<T, U, V> callback = Get<MessageCallback<T, U, V>>(aName);
        if (callback != null)
            callback(aArg1, aArg2, aArg3);
    }

    private static void Add(string aName, Delegate aHandler)
    {
        Delegate current;
        if (s_Listeners.TryGetValue(aName, out current) && current.GetType() != aHandler.GetType())
            throw new InvalidOperationException("Message \"" + aName + "\" has listeners of type " + current.GetType() + ", not " + aHandler.GetType());
        s_Listeners[aName] = Delegate.Combine(current, aHandler);
    }

    private static void Remove(string aName, Delegate aHandler)
    {
        Delegate current;
        if (!s_Listeners.TryGetValue(aName, out current) || current.GetType() != aHandler.GetType())
            return;
        Delegate rest = Delegate.Remove(current, aHandler);
        if (rest == null)
            s_Listeners.Remove(aName);
        else
            s_Listeners[aName] = rest;
    }

    private static D Get<D>(string aName) where D : Delegate
    {
        Delegate current;
        if (!s_Listeners.TryGetValue(aName, out current))
            return null;
        D callback = current as D;
        if (callback == null)
            throw new InvalidOperationException("Message \"" + aName + "\" has listeners of type " + current.GetType() + ", not " + typeof(D));
        return callback;
    }
}

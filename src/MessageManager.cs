/*
 * Keeps one combined delegate per message name: adding joins a handler to that name's chain, and
 * removing detaches it, dropping the name once the chain is empty.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named messages over the MessageCallback delegates (MessageCallback.cs): listeners of one name share one signature.
/// </summary>
public static class MessageManager
{
    private static readonly Dictionary<string, Delegate> m_Listeners = new Dictionary<string, Delegate>();

    public static void AddListener<T>(string aName, MessageCallback<T> aHandler) { Add(aName, aHandler); }

    public static void RemoveListener<T>(string aName, MessageCallback<T> aHandler) { Remove(aName, aHandler); }

    private static void Add(string aName, Delegate aHandler)
    {
        Delegate current;
        // A MessageCallback<int> and a MessageCallback<string> are different delegate types, so
        // mixing them under one name throws.
        if (m_Listeners.TryGetValue(aName, out current) && current.GetType() != aHandler.GetType())
            throw new InvalidOperationException("Message \"" + aName + "\" has listeners of type " + current.GetType() + ", not " + aHandler.GetType());
        // For a new name current is null, and Combine returns aHandler alone.
        m_Listeners[aName] = Delegate.Combine(current, aHandler);
    }

    private static void Remove(string aName, Delegate aHandler)
    {
        Delegate current;
        if (!m_Listeners.TryGetValue(aName, out current) || current.GetType() != aHandler.GetType())
            return;
        Delegate rest = Delegate.Remove(current, aHandler);
        // Delegate.Remove gives null after the last handler leaves, so the name is freed for
        // another type.
        if (rest == null)
            m_Listeners.Remove(aName);
        else
            m_Listeners[aName] = rest;
    }
}

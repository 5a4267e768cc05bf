// Stand-in for StrangeIoC: the global Inject attribute, Signal and Signal<T>, and the namespaces the
// game imports. The container that honours [Inject] is the TabTale stand-in's GameContext.
using System;
using System.Collections.Generic;

/// <summary>
/// Marks a property that the framework fills from its container when the object is registered.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class Inject : Attribute
{
}

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// A signal without arguments: listeners are called in the order they were added, each once.
    /// </summary>
    public class Signal
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action callback)
        {
            if (!listeners.Contains(callback))
            {
                listeners.Add(callback);
            }
        }

        public void RemoveListener(Action callback)
        {
            listeners.Remove(callback);
        }

        public void Dispatch()
        {
            // A copy, so a listener may add or remove listeners while the signal is dispatched.
            foreach (Action listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    /// <summary>
    /// A signal with one argument.
    /// </summary>
    public class Signal<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> callback)
        {
            if (!listeners.Contains(callback))
            {
                listeners.Add(callback);
            }
        }

        public void RemoveListener(Action<T> callback)
        {
            listeners.Remove(callback);
        }

        public void Dispatch(T value)
        {
            foreach (Action<T> listener in listeners.ToArray())
            {
                listener(value);
            }
        }
    }
}

// Imported by the game's files; no type of theirs is used. A namespace exists for another assembly
// only if it holds a type, hence the internal marker class in each.
namespace strange.extensions.mediation.impl
{
    internal static class NamespaceMarker
    {
    }
}

namespace strange.extensions.context.api
{
    internal static class NamespaceMarker
    {
    }
}

namespace strange.extensions.context.impl
{
    internal static class NamespaceMarker
    {
    }
}

namespace strange.extensions.command.api
{
    internal static class NamespaceMarker
    {
    }
}

using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public enum MessengerMode {
	DONT_REQUIRE_LISTENER,
	REQUIRE_LISTENER
}

/// <summary>
/// The event table that every Messenger front end shares, and the checks they make on it.
/// </summary>
public static class MessengerInternal {
	public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
	public static readonly MessengerMode DEFAULT_MODE = MessengerMode.REQUIRE_LISTENER;

	public static void OnListenerAdding(string eventType, Delegate listenerBeingAdded) {
		// The front ends index the entry right after this, so it must exist.
		if (!eventTable.ContainsKey(eventType)) {
			eventTable.Add(eventType, null);
		}
	}

	public static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved) {
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null) {
			throw new InvalidOperationException(string.Format("Removing a listener for \"{0}\", which has no listeners.", eventType));
		}
	}

	public static void OnListenerRemoved(string eventType) {
		// An entry left empty is dropped, so a name with no listeners has no entry.
		if (eventTable[eventType] == null) {
			eventTable.Remove(eventType);
		}
	}

	public static void OnBroadcasting(string eventType, MessengerMode mode) {
		if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType)) {
			throw new InvalidOperationException(string.Format("Broadcasting \"{0}\", which has no listener.", eventType));
		}
	}

	public static Exception CreateBroadcastSignatureException(string eventType) {
		return new InvalidOperationException(string.Format("Broadcasting \"{0}\" with argument types that don't match its listeners'.", eventType));
	}
}

/*
 * Implements a string-keyed event bus whose four classes take zero to three arguments and all
 * share MessengerInternal's delegate table. Adding and removing call MessengerInternal hooks
 * before changing the entry, and removal calls OnListenerRemoved afterwards. Broadcast calls
 * OnBroadcasting, then invokes the stored delegate if the key exists, throwing when it is not the
 * class's delegate type.
 */
using System;
using System.Collections.Generic;

public static class Messenger {
	/// <summary>
	/// Every class here points at the same dictionary, so one key can hold only one delegate type;
	/// the casts and signature checks catch keys whose types are mixed.
	/// </summary>
	static Dictionary<string, System.Delegate> eventTable = MessengerInternal.eventTable;
	
	public static void AddListener(string eventType, Callback handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		// The indexer throws KeyNotFoundException for an unknown key, so the entry must exist by
		// now. A null entry casts to null, and null + handler is just handler, while an entry of
		// another delegate type makes the cast throw.
		eventTable[eventType] = (Callback)eventTable[eventType] + handler;
	}

	public static void RemoveListener(string eventType, Callback handler) {
		MessengerInternal.OnListenerRemoving(eventType, handler);	
		// Subtracting the last handler stores null under the key rather than deleting it.
		eventTable[eventType] = (Callback)eventTable[eventType] - handler;
		MessengerInternal.OnListenerRemoved(eventType);
	}
	
	public static void Broadcast(string eventType) {
		Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);
		System.Delegate d;
		if (eventTable.TryGetValue(eventType, out d)){
			// as gives null both for a different delegate type and for a null entry left after the
			// last removal, so both reach the exception.
			Callback callback = d as Callback;
			if (callback != null) {
				// Handlers run in the order they were added; an exception in one skips the rest.
				callback();
			} else {
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}
	}
}
public static class Messenger<T> {
	static Dictionary<string, System.Delegate> eventTable = MessengerInternal.eventTable;

	public static void AddListener(string eventType, Callback<T> handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		// Same rules as the parameterless AddListener, with Callback<T> as the required entry
		// type.
		eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
	}
	
	public static void RemoveListener(string eventType, Callback<T> handler) {
		MessengerInternal.OnListenerRemoving(eventType, handler);
		eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
		MessengerInternal.OnListenerRemoved(eventType);
	}
	
	public static void Broadcast(string eventType, T arg1) {
		Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, T arg1, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d)) {
			Callback<T> callback = d as Callback<T>;
			if (callback != null) {
				callback(arg1);
			} else {
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}
	}
}
public static class Messenger<T, U> {
	static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;
	
	public static void AddListener(string eventType, Callback<T, U> handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
	}

	public static void RemoveListener(string eventType, Callback<T, U> handler) {
		MessengerInternal.OnListenerRemoving(eventType, handler);
		eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
		MessengerInternal.OnListenerRemoved(eventType);
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2) {
		Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d)) {
			// A key registered through a Messenger of another arity fails this cast and throws
			// here.
			Callback<T, U> callback = d as Callback<T, U>;
			if (callback != null) {
				callback(arg1, arg2);
			} else {
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}
	}
}
public static class Messenger<T, U, V> {
	static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

	public static void AddListener(string eventType, Callback<T, U, V> handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] + handler;
	}
	
	public static void RemoveListener(string eventType, Callback<T, U, V> handler) {
		MessengerInternal.OnListenerRemoving(eventType, handler);
		eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] - handler;
		MessengerInternal.OnListenerRemoved(eventType);
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3) {
		Broadcast(eventType, arg1, arg2, arg3 , MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d)) {
			Callback<T, U, V> callback = d as Callback<T, U, V>;
			if (callback != null) {
				callback(arg1, arg2, arg3);
			} else {
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}
	}
}

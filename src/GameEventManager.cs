/*
 * Static event bus: listeners subscribe through OnGameEvent and any code raises events with one of
 * the Emit overloads. The overloads that take a type fill one shared GameEvent and pass it to the
 * handlers, so a handler sees the same object on every such call and must copy anything it needs
 * to keep.
 */
using UnityEngine;

/// <summary>
/// App-wide event bus.
/// </summary>
public static class GameEventManager
{
	public delegate void GameEventHandler(GameEvent gameEvent);

	/// <summary>
	/// Private backing delegate; subscription goes through the custom accessors below.
	/// </summary>
	private static event GameEventHandler onGameEvent;

	/// <summary>
	/// Reused by every Emit overload that takes a type; the two-argument overload does not clear
	/// Values, so the previous emission's values stay visible.
	/// </summary>
	private static GameEvent reusableEvent = new GameEvent();

	/// <summary>
	/// Subscribes a handler once; adding the same handler again does not duplicate it.
	/// </summary>
	public static event GameEventHandler OnGameEvent {
		add {
			// Removing a delegate that is not subscribed does nothing, so the remove-then-add
			// keeps at most one copy of each handler.
			onGameEvent -= value;
			onGameEvent += value;
		}
		remove {
			onGameEvent -= value;
		}
	}

	public static void Emit(GameEvent gameEvent)
	{
		// With no subscribers the event is dropped and nothing is logged.
		if (onGameEvent != null) {
			onGameEvent(gameEvent);
			// Logged after all handlers have returned.
			Debug.LogFormat("Event emitted: {0}", gameEvent.Type);
		}
	}

	public static void Emit(GameEventType eventType)
	{
		Emit(eventType, null);
	}

	public static void Emit(GameEventType eventType, object context)
	{
		reusableEvent.Type = eventType;
		reusableEvent.Context = context;
		Emit(reusableEvent);
	}

	public static void Emit(GameEventType eventType, object context, params object[] values)
	{
		reusableEvent.Type = eventType;
		reusableEvent.Context = context;
		reusableEvent.Values = values;
		Emit(reusableEvent);
	}
}

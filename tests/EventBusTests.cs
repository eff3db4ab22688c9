/*
 * Checks GameEventManager's static event: a handler added twice hears each emitted event once,
 * with its type, context and values, and a single removal silences it.
 */
using System.Collections.Generic;
using Xunit;

public class EventBusTests
{
	[Fact]
	public void HandlerAddedTwiceHearsEachEventOnceWithItsContextAndStopsWhenRemoved()
	{
		var heard = new List<GameEvent>();
		// Each event is copied into the list, so the checks read the values as they were at emit
		// time.
		GameEventManager.GameEventHandler handler = e => heard.Add(new GameEvent(e.Type, e.Context, e.Values));
		GameEventManager.OnGameEvent += handler;
		GameEventManager.OnGameEvent += handler;

		GameEventManager.Emit(GameEventType.BookSelected, "book");
		GameEventManager.Emit(GameEventType.PageScanned, "page", 3);
		GameEventManager.OnGameEvent -= handler;
		GameEventManager.Emit(GameEventType.ModelLoaded);

		Assert.Equal(2, heard.Count);
		Assert.Equal(GameEventType.BookSelected, heard[0].Type);
		Assert.Equal("book", heard[0].Context);
		Assert.Equal(3, heard[1].Values[0]);
	}
}

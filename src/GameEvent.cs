/// <summary>
/// An event sent through the GameEventManager.
/// </summary>
public class GameEvent
{
	/// <summary>
	/// Which event this is; handlers switch on it.
	/// </summary>
	public GameEventType Type;
	public object Context;
	/// <summary>
	/// Extra payload; the params constructor stores an empty array when no values are passed.
	/// </summary>
	public object[] Values;

	/// <summary>
	/// Used by GameEventManager for its single shared event object.
	/// </summary>
	public GameEvent()
	{
	}

	public GameEvent(GameEventType type, object context, params object[] values)
	{
		Type = type;
		Context = context;
		Values = values;
	}

	/// <summary>
	/// Prints only the type, leaving context and values out of logs.
	/// </summary>
	public override string ToString()
	{
		return string.Format("[GameEvent: {0}]", Type);
	}
}

/// <summary>
/// Members have implicit values from 0 in declaration order, so inserting one renumbers all that
/// follow.
/// </summary>
public enum GameEventType
{
	ARMarkerFound,
	ARMarkerLost,
	AchievementConfirmed,
	AchievementUnlocked,
	BackgroundSelected,
	BookSelected,
	CharacterInteraction,
	ColorBookLoaded,
	FilterSelected,
	InitProgress,
	ModelLoaded,
	ModelMove,
	ModelRemoved,
	ModelRotate,
	ModelScale,
	ModelTouched,
	OnButtonPress,
	PageScanned,
	ParticlesChanged,
	SaveUserData,
	ScreenshotPrepared,
	ScreenshotSaved,
	TextureExtracted,
	TrackingFound,
	TutorialCompleted,
	TutorialSkipped
}

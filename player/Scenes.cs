// The scenes of the game, as the engine's scene files held them: each builder creates that scene's
// objects with the project's components and sets the references that the scene set in the editor;
// the engine stand-in fills the rest (Engine.FillSerializedFields).
using UnityEngine;
using UnityEngine.StandIn;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("PageSelect", BuildPageSelect);
		Engine.RegisterScene("PlayScreen", BuildPlayScreen);
		Engine.RegisterScene("FTUE", BuildFTUE);
	}

	/// <summary>Start-up has settled: the main view (or the tutorial scene on a first run) shows.</summary>
	public static bool Settled()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "FTUE"
			|| (CanvasManager.Instance != null && CanvasManager.CurrentView != null && CanvasManager.CurrentView.ViewId == Views.Main);
	}

	static void BuildPageSelect()
	{
	}

	static void BuildPlayScreen()
	{
	}

	static void BuildFTUE()
	{
	}
}

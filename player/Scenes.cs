// The scenes of the game, as the engine's scene files held them: each builder creates that scene's
// objects with the project's components and sets the references that the scene set in the editor;
// the engine stand-in fills the rest (Engine.FillSerializedFields).
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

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

	/// <summary>A scene object under parent (null: a root) carrying those components.</summary>
	static GameObject Node(string name, GameObject parent, params System.Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		foreach (System.Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	/// <summary>Sets a serialized field (any access level, inherited too) as the scene's inspector did.</summary>
	static void Set(object target, string field, object value)
	{
		System.Reflection.FieldInfo f = null;
		for (System.Type t = target.GetType(); f == null && t != null; t = t.BaseType)
		{
			f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
		}
		f.SetValue(target, value);
	}

	/// <summary>A view object (CanvasGroup, the view component, a "Content" child) with its id,
	/// content and canvas group set as the scene set them.</summary>
	static T NewView<T>(string name, GameObject parent, Views id) where T : View
	{
		GameObject go = Node(name, parent, typeof(CanvasGroup));
		T view = go.AddComponent<T>();
		Set(view, "viewId", id);
		Set(view, "content", Node("Content", go));
		Set(view, "canvasGroup", go.GetComponent<CanvasGroup>());
		return view;
	}

	/// <summary>The popup holder of a scene's canvas: its shown content and the message banner.</summary>
	static PopupHolder Popups(GameObject canvas)
	{
		PopupHolder popups = Node("PopupHolder", canvas, typeof(PopupHolder)).GetComponent<PopupHolder>();
		GameObject shown = Wire(popups, "content", popups.gameObject);
		Wire(popups, "background", shown);
		Wire(popups, "currentPopupHolder", shown);
		GameObject banner = Wire(popups, "messageBanner", shown, typeof(Image));
		Wire(popups, "messageText", banner);
		Wire(popups, "messageTapToCloseArea", banner, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(popups.CloseMessage);
		return popups;
	}

	/// <summary>The achievement-unlocked notification of a scene's canvas: its panel with icon, title, bonus text and button.</summary>
	static void Notification(GameObject canvas)
	{
		AchievementUnlockedNotification notice = Node("AchievementNotification", canvas, typeof(AchievementUnlockedNotification)).GetComponent<AchievementUnlockedNotification>();
		Set(notice, "rectTransform", notice.transform);
		GameObject panel = Wire(notice, "panel", notice.gameObject, typeof(Image));
		Wire(notice, "achievementIcon", panel);
		Wire(notice, "achievementTitle", panel);
		Wire(notice, "bonusDescription", panel);
		Label(Wire(notice, "bonusButton", panel, typeof(Image)), "Bonus");
	}

	/// <summary>The permission checker of a scene's canvas with its four message panels.</summary>
	static NativePermissionChecker Permissions(GameObject canvas)
	{
		NativePermissionChecker permissions = Node("NativePermissionChecker", canvas, typeof(NativePermissionChecker)).GetComponent<NativePermissionChecker>();
		foreach (string msg in new[] { "msgNeedCameraPanel", "msgCloseAppPanel", "msgNeedCameraRollMsg", "msgNeedMicMsg" })
		{
			GameObject panel = Wire(permissions, msg, permissions.gameObject, typeof(Image));
			Label(Node("NextButton", panel, typeof(Image), typeof(Vuetton)), "Next");
			panel.SetActive(false);
		}
		return permissions;
	}

	/// <summary>The top corner: banner background, the part shown and hidden, the darkened image (in that child order).</summary>
	static void TopCorner(CanvasManager manager, GameObject canvas)
	{
		GameObject corner = Node("TopCorner", canvas);
		Node("Banner", corner, typeof(Image));
		Node("Corner", corner, typeof(Image));
		Node("Darkened", corner, typeof(Image));
		Set(manager, "topCorner", corner);
	}
}

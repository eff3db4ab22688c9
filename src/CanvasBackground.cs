/*
 * Drives the menu backdrop: a tinted background image, a blur layer, and one 3D model plus a book
 * cover for each configured book. Start subscribes to view-change and game events and OnDestroy
 * unsubscribes, so every transition and book selection arrives through HandleOnViewChanged or
 * HandleOnGameEvent. Models are created lazily by ToggleVisibility and destroyed when the Play
 * view opens. ChangeBackgroundModel relies on LoadedModels having the same order as
 * backgroundModels.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;


public class CanvasBackground : MonoBehaviour {
	/// <summary>
	/// Singleton reference, set in Awake and cleared in OnDestroy.
	/// </summary>
	public static CanvasBackground Instance;

	[SerializeField]
	private Canvas canvas;
	public Canvas Canvas { get { return canvas; } }

	[SerializeField]
	private Camera backgroundCamera;
	public Camera BackgroundCamera { get { return backgroundCamera; } }
	/// <summary>
	/// Camera depth saved by RenderBehindARCamera; it stays 0 until that method has run.
	/// </summary>
	private float lastLayer;

	[SerializeField]	
	private UnityEngine.UI.Image backgroundImage;

	[SerializeField]	
	private UnityEngine.UI.Image blurBackgroundImage;

	[SerializeField]
	private GameObject modelsHolder;
	public BounceMainMenuBook bookCover;

	[Serializable]
	public class BackgroundModel {
		public string BookId;
		public string modelName;
		public Texture2D bookCover;
	}

	/// <summary>
	/// One entry per book. LoadMainMenuModels instantiates them in list order, so index i here
	/// matches LoadedModels[i].
	/// </summary>
	[SerializeField]
	private List<BackgroundModel> backgroundModels = new List<BackgroundModel> ();
	public List<GameObject> LoadedModels = new List<GameObject> ();
	/// <summary>
	/// Stays null until a book id matches, which makes FadeOutElements return early.
	/// </summary>
	private BackgroundModel currentBackgroundModel;
	private int currentModelNumber;

	/// <summary>
	/// Views where the backdrop is shown. For Main, its models are shown as well.
	/// </summary>
	private List<Views> allowedViews = new List<Views> 
		{Views.Loading, Views.Main, Views.PageSelect, Views.Store, Views.FTUE, Views.BoughtBook};

	void Awake () {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		// These handlers stay attached until OnDestroy removes them.
		GameEventManager.OnGameEvent += HandleOnGameEvent;
		CanvasManager.OnViewChanged += HandleOnViewChanged;

		canvas.worldCamera = backgroundCamera;
		// Outside the PlayScreen scene the backdrop appears at once, with models only if the
		// current view is Main.
		if (SceneController.Instance.SceneName != "PlayScreen")
		{
			ToggleVisibility(true, CanvasManager.CurrentView.ViewId == Views.Main);
		}
	}
	
	void OnDestroy () {
		GameEventManager.OnGameEvent -= HandleOnGameEvent;
		CanvasManager.OnViewChanged -= HandleOnViewChanged;
		Instance = null;
	}

	private void HandleOnViewChanged (View currentView) {
		if (allowedViews.Contains(currentView.ViewId)) {
			// Loading shows the backdrop without fading in the blur layer.
			if (currentView.ViewId != Views.Loading)
				blurBackgroundImage.DOFade(1f, 0.5f);
			ToggleVisibility(true, currentView.ViewId == Views.Main);
		}
		// Entering Play destroys every model. The next ToggleVisibility call sees an empty list
		// and reloads them.
		if(currentView.ViewId == Views.Play){
			Debug.Log("----------Delete----");
			RemoveMainMenuModels();
		}
	}



    /// <summary>
    /// The last book passed to ChangeBackgroundModel, used to skip repeated selections.
    /// </summary>
    ColorBookDefinition lastLoadedBook;
	private void HandleOnGameEvent (GameEvent gameEvent) {
		// Reacts only to book selection while the Main view is current, and swaps only while the
		// first-time-user flag is true.
		if(gameEvent.Type == GameEventType.BookSelected && CanvasManager.CurrentView.ViewId == Views.Main) {
			ColorBookDefinition book = gameEvent.Context as ColorBookDefinition;
						// Skips the swap when the selected book is already the one shown.
						if(book!=lastLoadedBook && Director.UserSettingsManager.FirstTimeUserExperience)
							ChangeBackgroundModel (book);
		}
	}

	/// <summary>
	/// Call before RestorePreviousLayer. Calling it twice in a row saves the already-zeroed depth,
	/// so the restore then returns 0.
	/// </summary>
	public void RenderBehindARCamera () {
		lastLayer = backgroundCamera.depth;
		backgroundCamera.depth = 0;
	}

	public void RestorePreviousLayer() {
		backgroundCamera.depth = lastLayer;
	}

	public void ChangeBackgroundModel (ColorBookDefinition book) {
		CanvasBackground.Instance.bookCover.gameObject.SetActive(true);
		// Shows the matching model and hides the rest. With ids A, B, C and book B, only
		// LoadedModels[1] stays active and currentModelNumber becomes 1. If no id matches, all
		// models are hidden and the previous selection fields keep their values.
		for (int i=0; i<backgroundModels.Count; i++) {
			if(backgroundModels[i].BookId==book.BookId)
			{
				CanvasBackground.Instance.LoadedModels[i].SetActive(true);
				currentBackgroundModel = backgroundModels[i];
				currentModelNumber = i;

				if (bookCover != null) {
					bookCover.ChangeTexture(backgroundModels[i].bookCover);
				}
			} 
			else{
				CanvasBackground.Instance.LoadedModels[i].SetActive(false);
			}
		}
		lastLoadedBook = book;
	}

	public void ToggleModels (bool visible) {
		Instance.modelsHolder.SetActive(visible);
		Instance.bookCover.gameObject.SetActive(visible);
		// Resets opacity to 1, which undoes a previous FadeOutElements.
		if (visible) {
			for (int i=0; i<Instance.LoadedModels.Count; i++) {
				Instance.LoadedModels[i].GetComponent<ColorModel>().SetOpacity(1f);
			}
		}
	}

	/// <summary>
	/// Tweens the background to white or to transparent over 0.5 s. The models and cover appear
	/// only when both flags are true.
	/// </summary>
	public void ToggleVisibility(bool visible, bool showModels = true) {
		Instance.backgroundImage.DOColor(visible ? Color.white : Color.clear, 0.5f);
		if (Instance.LoadedModels.Count == 0) {
			LoadMainMenuModels();
		}
		if (visible && showModels) {
			ToggleModels(true);
			Instance.bookCover.Cover.color = Color.white;
			// A duration of 0 sets the shadow alpha to 0.5 immediately.
			Instance.bookCover.Shadow.DOFade(0.5f, 0f);
			ChangeBackgroundModel (Director.Instance.ColorBooksDatabase.CurrentColorBook);
		} else {
			ToggleModels(false);
		}
	}
	
	/// <summary>
	/// The tween drives a local value from 1 down to 0 and pushes each step into the model's
	/// SetOpacity. The cover and shadow fade over the same time.
	/// </summary>
	public void FadeOutElements (float time) {
		if (currentBackgroundModel == null)
			return;
		var model = Instance.LoadedModels[currentModelNumber].GetComponent<ColorModel>();

		float opacity = 1f;
		DOTween.To(()=> opacity, x=> model.SetOpacity(x), 0f, time);
		Instance.bookCover.Cover.DOFade(0f, time);
		Instance.bookCover.Shadow.DOFade(0f, time);
	}

	/// <summary>
	/// Appends to LoadedModels without clearing it, so calling it twice doubles the list.
	/// ToggleVisibility calls it only when the list is empty.
	/// </summary>
	public void LoadMainMenuModels () {
		foreach (var backgroundModel in backgroundModels) {
			var model = Instantiate (Resources.Load("MainMenuModels/" + backgroundModel.modelName)) as GameObject;
			// Passing false keeps the prefab's local transform under the holder.
			model.transform.SetParent(Instance.modelsHolder.transform, false);
			Instance.LoadedModels.Add(model);
		}
	}
	
	/// <summary>
	/// Walks from back to front, then empties the list.
	/// </summary>
	public void RemoveMainMenuModels () {
		for (int i=Instance.LoadedModels.Count-1; i>-1; i--) {
			DestroyImmediate(Instance.LoadedModels[i]);
			Instance.LoadedModels[i] = null;
		}
		Instance.LoadedModels.Clear();
		// Unloading unused assets and collecting garbage releases the memory held by the destroyed
		// models' assets.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}

/*
 * A persistent singleton that loads the page-select, play and FTUE scenes and reacts when each one
 * finishes loading. On load it starts the matching view, starts AR in the play scene and fires the
 * one-shot OnPlayScreenLoaded listeners. LoadModelOnPlayScreen stores a model id and waits for
 * ARManager's initialized event before loading that saved model into the play screen.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour {

    public static SceneController Instance = null;
    private PlayScreen playScreen;
    public SavedColorModelData savedTarget;
    private string ColorModelID;
    public bool isGameStart = true; 
    private string sceneName;
    private static Action _onPlayScreenLoaded;

    public string SceneName {
        get {
            // Read again from the active scene on every access.
            sceneName = SceneManager.GetActiveScene().name;
            return sceneName;
        }
    }

    public static event Action OnPlayScreenLoaded {
        add {
            // Removing before adding keeps a handler from being registered twice.
            _onPlayScreenLoaded -= value;
            _onPlayScreenLoaded += value;
        }
        remove {
            _onPlayScreenLoaded -= value;
        }
    }

    private void Awake() {
        if (Instance == null) {
            Instance = this;
            // Later copies destroy themselves, so only the first instance lives across scene
            // loads.
            DontDestroyOnLoad(this);
        } else {
            DestroyImmediate(gameObject);
        }
    }

    void OnEnable() {
        // Scene-load callbacks are received only while this component is enabled.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable() {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    public void LoadPageSelect() {
        SceneManager.LoadScene("PageSelect");
    }

    public void LoadPlayScreen() {
        // Records the current book as the last one selected, saves user data and unloads the book
        // before switching scenes.
        Director.UserSettingsManager.LastBookSelected = Director.Instance.ColorBooksDatabase.CurrentColorBook.BookId;
        GameEventManager.Emit(GameEventType.SaveUserData);
        Director.Instance.ColorBooksDatabase.UnloadBook();
        SceneManager.LoadScene("PlayScreen");
        // Cleared after the load call, so a later return to PageSelect opens the page-select view
        // instead of the main view.
        isGameStart = false;
    }

    public void LoadFTUE() {
        SceneManager.LoadScene("FTUE");
    }


    public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {


        // Views start only when FirstTimeUserExperience is set. isGameStart picks Main on first
        // entry and PageSelect afterwards.
        if (scene.name == "PageSelect" && Director.UserSettingsManager.FirstTimeUserExperience){
            if(!isGameStart)
                CanvasManager.StartSceneView(Views.PageSelect);
            else{
                CanvasManager.StartSceneView(Views.Main);
                CanvasManager.ForceOnViewChanged(Views.Main);
            }
                
        }

        // The play scene starts AR: the book's markers load, then the play view shows.
        if (scene.name == "PlayScreen") {
            ARManager.Instance.InitializeAR();
        }

        if (scene.name == "PlayScreen" && _onPlayScreenLoaded != null) {
            _onPlayScreenLoaded();
            // Listeners are cleared after running, so each registration covers a single play-scene
            // load.
            _onPlayScreenLoaded = null;
        }

        if (scene.name == "FTUE") {
            CanvasManager.StartSceneView(Views.FTUE);
        }
    }

    public void LoadModelOnPlayScreen(string target) {
        ColorModelID = target;
        ARManager.OnARInitialized += LoadModel;
    }

    public void LoadModel() {
        Debug.Log("Loading Model");
        playScreen = FindObjectOfType<PlayScreen>();
        savedTarget = Director.SavedModelsManager.LoadSavedColorModelData(ColorModelID);
        playScreen.LoadSavedModel(savedTarget);
        // Unsubscribing here makes the load run once for each LoadModelOnPlayScreen call.
        ARManager.OnARInitialized -= LoadModel;
    }
}

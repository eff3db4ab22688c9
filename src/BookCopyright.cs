using UnityEngine;
using UnityEngine.UI;

public class BookCopyright : MonoBehaviour
{

    void OnEnable()
    {
        GameEventManager.OnGameEvent += HandleOnGameEvent;
    }

    void OnDisable()
    {
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

    void HandleOnGameEvent(GameEvent gameEvent)
    {
        switch (gameEvent.Type)
        {
            case GameEventType.BookSelected:

                // Context must be a ColorBookDefinition; any other value throws on the cast.
                this.OnBookSelected((ColorBookDefinition)gameEvent.Context);

                break;
        }
    }

    void OnBookSelected(ColorBookDefinition book)
    {
        this.gameObject.GetComponent<Text>().text = book.BookCopyright;
    }
}

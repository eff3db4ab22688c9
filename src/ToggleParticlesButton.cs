/*
 * Ties a UI toggle to one particle id. The toggle is switched off each time the component is
 * enabled. It is also switched off when a ParticlesChanged game event carries an id list without
 * that id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ToggleParticlesButton : MonoBehaviour
{
    [SerializeField]
    private Toggle toggle;

    [SerializeField]
    private string colorParticleId;

    public ParticlePlacer ParticlePlacer { get;  set; }

    public Toggle Toggle { get { return toggle; }  }
    public string ColorParticleId { get { return colorParticleId; }  }

	void Awake()
    {
        // Replaces the serialized toggle with the one on this GameObject; if there is none it
        // stays null and the null checks below skip it.
        toggle = GetComponent<Toggle>();

        ParticlePlacer = FindObjectOfType<ParticlePlacer>();
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means only enabled buttons react to game
        // events.
        GameEventManager.OnGameEvent += HandleOnGameEvent;

        if (toggle != null) {
            toggle.isOn = false;
        }
    }

    void OnDisable()
    {
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

    private void HandleOnGameEvent(GameEvent gameEvent)
    {
        if (gameEvent.Type == GameEventType.ParticlesChanged) {
            List<string> particles = gameEvent.Context as List<string>;
            // This only ever switches the toggle off; a list that still holds the id leaves the
            // toggle unchanged.
            if (!particles.Contains(colorParticleId)) {
                if (toggle != null) {
                    toggle.isOn = false;
                }
            }
        }
    }

    public void ToggleParticles()
    {
    }

    public void PickSingle()
    {
    }
}

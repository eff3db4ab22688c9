/*
 * Debug screen for pairing recognizable colours with particle effects on the models in the scene.
 * Start fills one scroll with a button per particle effect, showing its preview, and another with
 * a button per recognizable colour, tinted with its MainColor. The scan button runs mesh
 * recognition on every ColorModel found. Choosing a colour or an effect stores it and tries to
 * link the pair through the particle placer.
 */
using UnityEngine;
 using System.Collections.Generic;
 using UnityEngine.UI;

 public class ParticlesOnModelTest : MonoBehaviour {
    public ParticlePlacer particlePlacer;
    public Transform ColorsFoundScroll;
    public Transform FXScroll;
    public RecognizableColor selectedColor;
    public List<Color32> colorsFound = new List<Color32>();
    public ParticleEffectDefinition selectedFX;
    public Button scanButton;

    void Start() {
        // The database is initialized before its particle and colour lists are read.
        Director.ColorParticlesDatabase.Initialize();
        foreach (var effect in Director.ColorParticlesDatabase.Particles)
        {
            Image d_FXImage = new GameObject().AddComponent<Image>();
            d_FXImage.sprite = effect.Preview;
            Button fxButton = d_FXImage.gameObject.AddComponent<Button>();
            fxButton.onClick.AddListener(() => { SelectEffect(effect); });
            d_FXImage.transform.SetParent(FXScroll,false);
        }
        foreach (var recognizableColor in Director.ColorParticlesDatabase.RecognizableColors)
        {
            Image d_MatImage = new GameObject().AddComponent<Image>();
            Button d_matButton = d_MatImage.gameObject.AddComponent<Button>();
            d_matButton.onClick.AddListener(() => { SelectColor(recognizableColor); });
            d_MatImage.transform.SetParent(ColorsFoundScroll,false);
            d_MatImage.GetComponent<Image>().color = recognizableColor.MainColor;
        }
        scanButton.onClick.AddListener(RecognizeMeshes);
    }

    public void RecognizeMeshes()
    {
        // FindObjectsOfType returns only active models, so inactive ones are not recognized.
        ColorModel[] sceneModels = GameObject.FindObjectsOfType<ColorModel>();
        for (int i = 0; i < sceneModels.Length; i++)
        {
            particlePlacer.RecognizeModelMeshes(sceneModels[i]);
        }
    }

    public void SelectColor(RecognizableColor color)
    {
        selectedColor = color;
        CheckCombination();
    }

    public void SelectEffect(ParticleEffectDefinition fx)
    {
        selectedFX = fx;
        CheckCombination();
    }

    public void CheckCombination()
    {
        // Linking waits until both a colour and an effect are chosen. Both stay selected
        // afterwards, so changing either one links the new pair.
        if (selectedColor == null || selectedFX == null)
            return;

        particlePlacer.LinkColorWithParticle(selectedColor, selectedFX);
    }
}

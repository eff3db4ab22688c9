/*
 * Records a scanned model's local transform when it is first registered and derives its scale
 * limits, move speed and scale speed from its x scale. A static list keyed by instance ID keeps
 * one entry per model: AddModel drops entries whose model has been destroyed and returns an
 * existing entry before creating a new one. ResetModelTransform puts the model back to the
 * recorded pose, and RaiseAction forwards a touch to the model's ColorModel when it has one.
 */
using System.Collections.Generic;
using UnityEngine;

// Class to store the attributes of a colored and scanned model
[System.Serializable]
public class ModelSelected
{
    // Class attributes

    private GameObject model;

    /// <summary>
    /// Copied once from the GameObject, so renaming the object later does not change Name.
    /// </summary>
    private string name;

    private float minScale;
    private float maxScale;

    private float moveSpeed;

    // initial transform
    private Vector3 defaultPosition;
    private Quaternion defaultRotation;
    private Vector3 defaultScale;

    // scale speed
    private float scaleSpeed;

    private int movementSense;

    private ColorModel colorModel;
    /// <summary>
    /// Unity instance ID of the model, used by AddModel to match entries.
    /// </summary>
    private int uid;



    // Static list with all the objects already added
    public static List<ModelSelected> ListOfSelectedModels = new List<ModelSelected>();


    public ModelSelected(GameObject m)
    {
        model = m;
        name = model.name;
        defaultPosition = model.transform.localPosition;
        defaultRotation = model.transform.localRotation;
        defaultScale = model.transform.localScale;
        // All four values scale with defaultScale.x; for x 2 they give min 1, max 4, moveSpeed
        // 0.05 and scaleSpeed 0.04.
        minScale = defaultScale.x * 0.5f;
        maxScale = defaultScale.x * 2;
        moveSpeed = defaultScale.x * 0.025f;
        scaleSpeed = defaultScale.x / 50;
        // eulerAngles.y lies in [0, 360), so any turn about y, including -1 degree (read as 359),
        // gives -1, and only exactly 0 gives 1.
        movementSense = defaultRotation.eulerAngles.y != 0 ? -1 : 1;

        colorModel = model.GetComponent<ColorModel>();
        uid = m.GetInstanceID();
    }

    public string Name
    {
        get
        {
            return this.name;
        }

    }

    public float MinScale
    {
        get
        {
            return minScale;
        }
    }

    public float MaxScale
    {
        get
        {
            return maxScale;
        }
    }

    public float ScaleSpeed
    {
        get
        {
            return scaleSpeed;
        }
    }

    public float MoveSpeed
    {
        get
        {
            return moveSpeed;
        }
    }

    public Vector3 DefaultPosition
    {
        get
        {
            return defaultPosition;
        }

    }

    public Quaternion DefaultRotation
    {
        get
        {
            return defaultRotation;
        }

    }

    public Vector3 DefaultScale
    {
        get
        {
            return defaultScale;
        }

    }

    public int MovementSense
    {
        get
        {
            return movementSense;
        }

    }

    public int UID
    {
        get
        {
            return uid;
        }
    }

    public override string ToString()
    {
        return "Model: " + name +
            "\nDefaultPosition: " + defaultPosition +
        "\nDefaultRotation: " + defaultRotation +
        "\nDefaultScale: " + defaultScale +
        "\nUID: " + uid;
    }

    // add a new model(ModelSelected) to the list and avoid duplicates
    public static ModelSelected AddModel(GameObject model)
    {
        bool find = false;
        int i = 0;
        // Unity's == treats destroyed objects as null, so those entries are removed; continue
        // skips i++ because the next entry shifts into index i.
        while ((ListOfSelectedModels.Count > 0) && (i < ListOfSelectedModels.Count))
        {
            if (ListOfSelectedModels[i].model == null)
            {
                // This model is not in scene anymore. Remove it from the list
                ListOfSelectedModels.Remove(ListOfSelectedModels[i]);
                continue;
            }

            // A model already in the list returns its existing entry, so its recorded defaults are
            // kept and not recaptured.
            if (ListOfSelectedModels[i].uid == model.GetInstanceID())
            {
                find = true;
                return ListOfSelectedModels[i];
            }

            i++;
        }

        if (!find)
        {
            // A new entry captures the model's transform as it is right now; the entry just
            // appended is returned.
            ListOfSelectedModels.Add(new ModelSelected(model));
            return ListOfSelectedModels[ListOfSelectedModels.Count - 1];
        }
        else
        {
            return null;
        }
    }

    public void RaiseAction()
    {
        if (colorModel != null)
        {
            colorModel.PerformTouchAnimation();
        }
    }

    public void ResetModelTransform()
    {
        // Restores the local values recorded at construction, so the pose is relative to whatever
        // parent the model has now.
        model.transform.localPosition = defaultPosition;
        model.transform.localRotation = defaultRotation;
        model.transform.localScale = defaultScale;
    }
}

/*
 * Turns one- and two-finger touches into manipulation of 3D models, but only while the Play or
 * FTUE view is showing and no popup is open. A new touch is raycast from the camera. A hit selects
 * that object, registers it through ModelSelected and records a grab offset, while a miss switches
 * to rotation mode. Dragging then moves or spins the selection, two fingers pinch-scale it, and a
 * short tap raises the model's action. The selection lives in static fields shared by every
 * instance and cleared by ResetModelGestures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModelGestures : MonoBehaviour {
    [SerializeField]
    private Camera cam;
        #region EnableMovement
    /// <summary>
    /// Static, so the selection survives between touches. A drag that started over empty space
    /// therefore still acts on the last object that was hit.
    /// </summary>
    private static GameObject selectedObject = null;
    private Vector3 originalScale;

    public static bool EnabledGestures { get; set; }
    
    private static ModelSelected currentModelSelected;

    private float scale;

    private float magnitudeDiff;
    bool moving;
    float prevTouchDeltaMag = 0f;
    float touchDeltaMag = 0f;
    float deltaMagnitudeDiff;
    /// <summary>
    /// Degrees of rotation per pixel of horizontal drag.
    /// </summary>
    private float rotationSpeed = 0.75f;
    
    Touch touchZero;
    Touch touchOne;

    // These are the initial positions.
    Vector2 touchZeroPrevPos;
    Vector2 touchOnePrevPos;

    float newScale;
    bool touched;
    bool moved;
    bool rotated;
    bool scaled;
    
    RaycastHit hit;

    Vector3 screenPoint;
    Vector3 offset;
    Vector3 prevMousePosition;
    private bool callAction = true;
    private float clickTimer;
    /// <summary>
    /// Seconds. A touch released before this much time has passed counts as a tap.
    /// </summary>
    private float touchThreshold = 0.128f;
    private bool startTimer;
    private Vector2 prevTouchPos;
    private float maxScale;
    private float minScale;
    [SerializeField]
    private bool rotating;
    [SerializeField]
    private bool FirstTimeUserExperience;
    /// <summary>
    /// Check if the game must allow model gestures
    /// </summary>
    void Update() {
        // Gestures pause entirely while disabled or while any popup is open.
        if(!EnabledGestures || CanvasManager.PopupHolder.CurrentPopup != null)
            return;

        if (CanvasManager.CurrentView.ViewId == Views.Play || CanvasManager.CurrentView.ViewId == Views.FTUE)
        {
            if (Input.touchCount == 1)
            {
                switch (Input.GetTouch(0).phase)
                {
                    // Starting the timer here lets the Ended phase tell a tap from a drag.
                    case TouchPhase.Began:
                        startTimer = true;
                        DetectTouch();
                        prevMousePosition = Input.mousePosition;
                        break;
                    // After a touch that hit a model, dragging moves it. After a touch on empty
                    // space (rotating is true), dragging rotates the previous selection, but only
                    // once moved is true; that flag is set half a second after a MoveModel call.
                    case TouchPhase.Moved:
                        if (selectedObject != null && !rotating)
                        {
                            MoveModel();
                        }
                        else if (selectedObject != null && moved && rotating)
                        {
                            RotateModel();
                        }
                        break;
                    case TouchPhase.Ended:
                        // A tap requires that the touch lasted under touchThreshold (0.1 s
                        // qualifies, 0.2 s does not), that a model is selected and that the touch
                        // did not start on empty space. rotating is cleared so the next touch
                        // starts in move mode unless its raycast misses.
                        if (clickTimer < touchThreshold && currentModelSelected != null && !rotating)
                        {
                            currentModelSelected.RaiseAction();
                            ColorModel colorModel = currentSelectedObject.GetComponent<ColorModel>();
                            if(colorModel != null)
                                GameEventManager.Emit(GameEventType.ModelTouched, colorModel);
                        }
                        clickTimer = 0;
                        startTimer = false;
                        rotating = false;
                        break;
                }
            }
            else if(Input.touchCount == 2 && selectedObject != null)
            {
                ScaleModel();
            }

            if (startTimer)
            {
                clickTimer += Time.deltaTime;
            }

            // Emits one ModelScale event when the pinch ends, since the scaled flag is cleared on
            // the first release.
            if (Input.GetMouseButtonUp(0) && scaled)
            {
                scaled = false;
                GameEventManager.Emit(GameEventType.ModelScale, gameObject);
            }
        }
    }

    /// <summary>
    /// Get the touched GameObject
    /// </summary>
    private void DetectTouch(bool raiseAction = false)
    {
        // Input.mousePosition serves as the touch point for the raycast and all later conversions.
        if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
        {

            // touched becomes true half a second later, not immediately.
            StartCoroutine(ActivateController(() =>
            {
                touched = true;
            }));

            currentSelectedObject = hit.collider.gameObject;
            
            ColorModel model = currentSelectedObject.GetComponent<ColorModel>();
            
            if (model != null)
            {
                GameEventManager.Emit(GameEventType.CharacterInteraction, model);
            }

            currentModelSelected = ModelSelected.AddModel(currentSelectedObject);
            selectedObject = currentSelectedObject;
            ResetValues();

            // The object's screen depth is kept so that later drags convert the finger position
            // back to a world point at the same distance from the camera.
            screenPoint = cam.WorldToScreenPoint(selectedObject.transform.position);

            Vector3 mousePoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            Vector3 mouseWorldPoint = cam.ScreenToWorldPoint(mousePoint);
            // offset is the gap between the grab point and the object's position. Subtracting it
            // in MoveModel stops the object snapping its centre under the finger.
            offset = mouseWorldPoint - selectedObject.transform.position;
        }
        else
        {
            rotating = true;
            moving = false;
        }
    }
    private static GameObject currentSelectedObject; 
    /// <summary>
    /// Moves the selected GameObject
    /// </summary>
    private void MoveModel()
    {
        if (selectedObject != null)
        {
            StartCoroutine(ActivateController(() => 
            {
                moved = true;
            }));

            GameEventManager.Emit(GameEventType.ModelMove, this);
            Vector3 mousePoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            Vector3 mouseWorldPoint = cam.ScreenToWorldPoint(mousePoint);
            // Moves the hit object's parent rather than the object, so everything under that
            // parent follows the finger.
            selectedObject.transform.parent.position = mouseWorldPoint - offset;
        }
    }

    /// <summary>
    /// Rotates the hitted model
    /// </summary>
    private void RotateModel()
    {
        if (selectedObject != null)
        {
            StartCoroutine(ActivateController(() =>
            {
                rotated = true;
            }));

            GameEventManager.Emit(GameEventType.ModelRotate, this);
            Vector3 currentMousePosition = Input.mousePosition;
            // Spins around the object's local up axis by the horizontal drag; with rotationSpeed
            // 0.75, a 20 pixel drag to the right gives -15 degrees. prevMousePosition is updated
            // after each call so that only the per-frame delta is applied.
            selectedObject.transform.Rotate(Vector3.up, -(currentMousePosition - prevMousePosition).x * rotationSpeed);
            GameEventManager.Emit(GameEventType.ModelRotate, gameObject);
            prevMousePosition = currentMousePosition;
        }
    }

    /// <summary>
    /// Implements the touch position, calculates the magnitude and scales the selected model.
    /// </summary>
    void ScaleModel()
    {
        scaled = true;
        moving = rotating = false;

        // Store both touches.
        touchZero = Input.GetTouch(0);
        touchOne = Input.GetTouch(1);

        // Find the position in the previous frame of each touch.
        touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
        touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

        // Find the magnitude of the vector (the distance) between the touches in each frame.
        prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;

        touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
        
        // Find the difference in the distances between each frame.
        deltaMagnitudeDiff = (prevTouchDeltaMag - touchDeltaMag) * currentModelSelected.ScaleSpeed;

        maxScale = currentModelSelected.MaxScale;
        minScale = currentModelSelected.MinScale;
        
        newScale = selectedObject.transform.localScale.x - (deltaMagnitudeDiff / 2);

        // Clamps to the selected model's own range and applies the result uniformly. Only the old
        // x scale is read, so non-uniform scales become uniform.
        scale = Mathf.Max(Mathf.Min(newScale, maxScale), minScale);
        selectedObject.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// Reset the flag and the index offset for initial anchor
    /// </summary>
    void ResetValues()
    {
        moving = false;
        touched = false;
        offset = Vector3.zero;
    }

    /// <summary>
    /// Restores every registered model's transform before emptying the list and clearing the static
    /// selection, so the next touch starts with nothing selected.
    /// </summary>
    public static void ResetModelGestures() {
        foreach (ModelSelected modelSelected in ModelSelected.ListOfSelectedModels) {
            modelSelected.ResetModelTransform();
        }


        ModelSelected.ListOfSelectedModels.Clear();
        currentSelectedObject = null;
        selectedObject = null;
        currentModelSelected = null;

    }

    /// <summary>
    /// Runs onDone after half a second of scaled time. Many can be pending at once, since each drag
    /// frame starts another.
    /// </summary>
    IEnumerator ActivateController(Action onDone) {
        yield return new WaitForSeconds(0.5f);
        onDone();
    }
    #endregion
}

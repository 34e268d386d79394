/*
 * Moves an orthographic camera by touch. One finger drags it, and two fingers pan and pinch-zoom
 * between sizes 5 and 40. Position is clamped to bounds that tighten as the view grows and shift
 * to a strip along negative z in battle. Movement is refused while canMove is false, the first
 * touch is over UI, or a blocking canvas is active. A nonzero target pulls the camera toward it
 * and suspends dragging and clamping until it is within 2 units. A set bridgeBuilder pins the
 * camera to that object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchCamera : MonoBehaviour
{
    /// <summary>
    /// When false, touches are still tracked but the camera is not moved.
    /// </summary>
    public bool canMove = true;
    bool notBlocked = true;
    /// <summary>
    /// Static, so one value is shared by every instance; it switches the z bounds to the battle
    /// range.
    /// </summary>
    public static bool inBattle;
    /// <summary>
    /// Vector3.zero means no target; any other value starts the forced move, so the origin itself
    /// cannot serve as a target.
    /// </summary>
    public Vector3 target;
    /// <summary>
    /// While set, the camera copies this position every frame after the lerp step.
    /// </summary>
    public Transform bridgeBuilder;

    /// <summary>
    /// Clamp extents, recomputed from orthographicSize each time a touch moves the camera.
    /// </summary>
    float size;
    float zSize;
    float ySize;
    float xSize;

    public Transform canvas;
    /// <summary>
    /// Start adds the direct children of canvas tagged BlockingCanvas to whatever the Inspector
    /// already put here.
    /// </summary>
    public List<GameObject> blockingCanvas = new List<GameObject>();
    private void Start()
    {
        foreach (Transform t in canvas)
        {
            if (t.tag == "BlockingCanvas")
            {
                blockingCanvas.Add(t.gameObject);
            }
        }
    }
    #region Pinch cameramovement
    /// <summary>
    /// Null slots record what was touched last frame: both null for no touch, only slot 0 for a
    /// drag, and both for a pinch.
    /// </summary>
    Vector2?[] oldTouchPositions =
    {
        null,
        null
    };
    Vector2 oldTouchVector;
    float oldTouchDistance;
    #endregion
    /// <summary>
    /// While true, dragging and clamping are skipped so they do not fight the forced move.
    /// </summary>
    bool isLerping;
    void Update()
    {
        // Recomputed each frame, so input unblocks as soon as no blocking canvas is active.
        notBlocked = true;
        foreach (GameObject g in blockingCanvas)
        {
            if (g.activeInHierarchy)
            {
                notBlocked = false;
            }
        }
        #region forced movement
        if (target != Vector3.zero)
        {
            isLerping = true;
            transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 3);
        }
        else
        {
            isLerping = false;
        }
        if (bridgeBuilder != null)
        {
            transform.position = bridgeBuilder.position;
        }
        // Within 2 units the target is cleared, which ends the forced move on the next frame.
        if (Vector3.Distance(transform.position, target) < 2)
        {
            target = Vector3.zero;
        }
        #endregion
        if (Input.touchCount == 0)
        {
            oldTouchPositions[0] = null;
            oldTouchPositions[1] = null;
        }
        else if (Input.touchCount == 1)
        {
            // A fresh single touch, or the first frame after a pinch, only records the position,
            // so the first drag frame does not jump.
            if (oldTouchPositions[0] == null || oldTouchPositions[1] != null)
            {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = null;
            }
            else
            {
                Vector2 newTouchPosition = Input.GetTouch(0).position;
                if (canMove == true)
                {
                    // Pointer id 0 is the first touch.
                    if (EventSystem.current.IsPointerOverGameObject(0) == false)
                    {
                        if (notBlocked == true)
                        {
                            if (isLerping == false)
                            {
                                // orthographicSize is half the view height, so each pixel is
                                // 2*size/pixelHeight world units; at size 20 on a 1000-pixel
                                // screen that is 0.04 units. The old-minus-new delta moves the
                                // camera against the finger, so the scene follows it.
                                transform.position = transform.position + transform.TransformDirection((Vector3)((oldTouchPositions[0] - newTouchPosition) * GetComponent<Camera>().orthographicSize / GetComponent<Camera>().pixelHeight * 2f));
                            }
                            // At size 20 the bounds are x in [-20, 60], y in [-20, 35] and z in
                            // [-60, 20].
                            size = 40 - GetComponent<Camera>().orthographicSize;
                            zSize = 80 - GetComponent<Camera>().orthographicSize;
                            xSize = 80 - GetComponent<Camera>().orthographicSize;
                            ySize = 55 - GetComponent<Camera>().orthographicSize;
                            if (inBattle == true)
                            {
                                // In battle the lowest z becomes -(380 - size), which is -360 at
                                // size 20.
                                zSize = 380 - GetComponent<Camera>().orthographicSize;
                            }
                            if (isLerping == false)
                            {
                                if (inBattle == false)
                                {
                                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, -size, xSize), Mathf.Clamp(transform.position.y, -size, ySize), Mathf.Clamp(transform.position.z, -zSize, size));
                                }
                                else
                                {
                                    // The battle z window stays 80 units long at every zoom.
                                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, -size, xSize), Mathf.Clamp(transform.position.y, -size, ySize), Mathf.Clamp(transform.position.z, -zSize, -(zSize - 80)));
                                }
                            }

                        }
                    }
                }
                // Stored even when movement was refused, so a later allowed frame moves only by
                // that frame's change.
                oldTouchPositions[0] = newTouchPosition;
            }
        }
        else
        {
            // The first frame with two fingers only records both positions and their distance.
            if (oldTouchPositions[1] == null)
            {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = Input.GetTouch(1).position;
                oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
                oldTouchDistance = oldTouchVector.magnitude;
            }
            else
            {
                // Twice the distance of a midpoint from the screen centre equals the sum of both
                // touches minus this size.
                Vector2 screen = new Vector2(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight);

                Vector2[] newTouchPositions =
                {
                Input.GetTouch(0).position,
                Input.GetTouch(1).position
            };
                Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                float newTouchDistance = newTouchVector.magnitude;
                if (canMove == true)
                {
                    if (EventSystem.current.IsPointerOverGameObject(0) == false)
                    {
                        if (notBlocked == true)
                        {
                            // Zooms about the pinch midpoint: the camera moves to the old midpoint
                            // at the old size, and the later subtraction moves it back from the
                            // new midpoint at the new size, so the point under the fingers stays
                            // under them and panning falls out of the same steps.
                            transform.position += transform.TransformDirection((Vector3)((oldTouchPositions[0] + oldTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize / screen.y));

                            // Size scales by old over new finger distance; spreading from 200 to
                            // 400 pixels at size 20 gives 10, a zoom in.
                            float scale = GetComponent<Camera>().orthographicSize * oldTouchDistance / newTouchDistance;
                            GetComponent<Camera>().orthographicSize = Mathf.Clamp(scale, 5, 40);
                            size = 40 - GetComponent<Camera>().orthographicSize;

                            zSize = 80 - GetComponent<Camera>().orthographicSize;
                            xSize = 80 - GetComponent<Camera>().orthographicSize;
                            ySize = 55 - GetComponent<Camera>().orthographicSize;
                            if (inBattle == true)
                            {
                                zSize = 380 - GetComponent<Camera>().orthographicSize;
                            }
                            if (isLerping == false)
                            {

                                transform.position -= transform.TransformDirection(((newTouchPositions[0] + newTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize) / screen.y);
                            }

                            if (isLerping == false)
                            {
                                if (inBattle == false)
                                {
                                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, -size, xSize), Mathf.Clamp(transform.position.y, -size, ySize), Mathf.Clamp(transform.position.z, -zSize, size));
                                }
                                else
                                {
                                    // The same upper bound -(zSize-80) as in the one-finger branch;
                                    // at size 20 that gives z in [-360, -280].
                                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, -size, xSize), Mathf.Clamp(transform.position.y, -size, ySize), Mathf.Clamp(transform.position.z, -zSize, -(zSize - 80)));
                                }
                            }

                        }
                    }
                }

                // Saved even when blocked, so the next frame's pan and zoom are relative to this
                // one.
                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];
                oldTouchVector = newTouchVector;
                oldTouchDistance = newTouchDistance;
            }
        }
    }
    /// <summary>
    /// Only canMove changes; the forced move and bridgeBuilder following keep working while it is
    /// false.
    /// </summary>
    public void DeactiveCamera()
    {
        canMove = false;
    }
    public void ActivateCamera()
    {
        canMove = true;
    }
}

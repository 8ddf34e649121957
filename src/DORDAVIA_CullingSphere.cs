/*
 * Hides and shows renderers under a chosen root, depending on whether each one lies both inside a
 * sphere around the active camera and inside that camera's view, or inside the view of an
 * orthographic helper camera. Start checks the camera setup, collects matching renderers into a
 * set and gives each one a DORDAVIA_FadeManager. After that, UpdateCull runs repeatedly and tells
 * each manager to fade or snap in or out, optionally deactivating the whole game object. The
 * camera-switching methods change activeCamera and orthoCamera, which the next UpdateCull tick
 * reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class DORDAVIA_CullingSphere : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Scratch array refilled for each transform visited in Start; it holds no state between calls.
    /// </summary>
    private Renderer[] children;
    /// <summary>
    /// A set, so a renderer reached from several ancestors during the Start scan is stored once.
    /// </summary>
    private HashSet<Renderer> renderObjects;
    /// <summary>
    /// Bounds centre stored as an offset from the renderer's transform position, so the box follows
    /// the object while it is inactive.
    /// </summary>
    private Dictionary<Renderer, Bounds> relativeBounds = new Dictionary<Renderer, Bounds>();
    private Transform thisTransform;
    private Camera mainCamera;

    [Header ("Objects with layers listed here will be culled (CHILDREN OF ROOT GAME OBJECT!)")]
    public LayerMask layerMask = _defaultMask;

    [Header ("This should hold a root game object, e.g. _World or _Scene")]
    public Transform parentRootTransform;
    [Header ("If this field is left empty, the default tag will be 'Untagged'")]
    [Header ("Objects with tags listed here will be culled (CHILDREN OF ROOT GAME OBJECT!)")]
    public List<string> tagsToCull;

    [Header ("This is the radius of the culling sphere")]
    public float cullingRadius = 30.0f;

    [Header ("Culling sphere height offset")]
    public float offsetY;

    [Header ("Enable fading (Rendering mode: Transparent / Alpha blending shader required)")]
    public bool enableFading;
    [Header ("Disable game object instead of renderer?")]
    public bool disableGameObject;
    [Header ("How often do you want the culling sphere to be refreshed")]
    public float cullingCheckRateInSeconds = 0.03f;

    private Plane[] frustumPlanes;

    [Header ("If you want to use culling with multiple cameras, this needs to be checked")]
    public bool useAdditionalCameras;
    [Header ("This should hold all additional cameras that you want to use")]
    public List<Camera> additionalCamera;


    private Camera activeCamera;

    [Header ("Use orthographic camera (manual setup) to reduce near shadow clipping?")]
    public bool useOrthoCamera = true;
    private Camera orthoCamera;
    private Plane[] frustumPlanesOrtho;

    /// <summary>
    /// -1 means the main camera is active; 0 and above index additionalCamera.
    /// </summary>
    private int activeCameraID = -1;

    [Header ("Fade-In speed")]
    public float fadingInSpeed = 2.0f;
    [Header ("Fade-Out speed")]
    public float fadingOutSpeed = 5.0f;

    /// <summary>
    /// Value 1 sets only bit 0, so by default only objects on layer 0 are culled.
    /// </summary>
    private static int _defaultMask = 1;

    #endregion

    void ForceQuit()
    {
        Application.Quit();
    }

    void Start()
    {
        thisTransform = transform;
        // The script must sit on the main camera's own object; that camera becomes the default
        // activeCamera.
        mainCamera = thisTransform.GetComponent<Camera>();
        renderObjects = new HashSet<Renderer>();

        if (!mainCamera)
        {
            Debug.LogError("You need to add this script to your MAIN CAMERA! \n" +
                           "If you are not sure on how to set this up, pleaser refer to the manual!",
                this);

            ForceQuit();
        }


        if (useOrthoCamera)
        {
            if (thisTransform.childCount > 0)
            {
                // The orthographic camera is taken from the first child of this object.
                orthoCamera = thisTransform.GetChild(0).GetComponent<Camera>();
            }

            if (!orthoCamera)
            {
                Debug.LogError("You need to create an orthogonal camera and make it first child of MAIN CAMERA! \n" +
                               "If you are not sure on how to set this up, pleaser refer to the manual!",
                    this);

                ForceQuit();
            }
        }


        if (useAdditionalCameras && additionalCamera.Count == 0)
        {
            Debug.LogError("Use Additional Cameras is enabled but no additional camera was found in the list!", this);
        }

        activeCameraID = -1;
        // Enables the main camera and turns every additional camera off, so play starts on the
        // main view.
        ResetCameras();


        Transform root = parentRootTransform;

        if (!root)
        {
            Debug.LogError("Parent Root Transform is missing! \n " +
                           "This field needs a root game object from your hierarchy, e.g. _World or _Scene",
                this);

            ForceQuit();
        }

        if (tagsToCull.Count == 0)
        {
            // An empty list falls back to the Untagged tag so the scan still matches ordinary
            // objects.
            tagsToCull = new List<string> { "Untagged" };
        }


        if (root && root.childCount > 0)
        {
            // The result includes the root itself, and each transform's renderer search covers its
            // whole subtree, so nested renderers are visited once per ancestor.
            Transform[] list = root.gameObject.GetComponentsInChildren<Transform>();

            for (int i = 0; i < list.Length; i++)
            {
                if (list[i])
                {
                    children = list[i].gameObject.GetComponentsInChildren<Renderer>();

                    for (int c = 0; c < children.Length; c++)
                    {
                        RegisterObject(children[c]);
                    }
                }
            }
        }

        // Culling runs on a timer rather than every frame; the first call happens immediately.
        InvokeRepeating ("UpdateCull", 0, cullingCheckRateInSeconds);
    }


    void UpdateCull()
    {
        // Planes are recalculated each tick because the active camera may have moved or been
        // switched.
        frustumPlanes = GeometryUtility.CalculateFrustumPlanes(activeCamera);

        if (useOrthoCamera)
        {
            frustumPlanesOrtho = GeometryUtility.CalculateFrustumPlanes(orthoCamera);
        }

        Vector3 offset = new Vector3(0.0f, offsetY, 0.0f);
        // Comparing squared distances avoids a square root; with radius 30 the limit is 900, so a
        // box whose nearest point is 20 units away (400) passes.
        float sqrRadius = cullingRadius * cullingRadius;


        // visibleOrthoCam stays false for the whole loop when useOrthoCamera is off.
        bool visibleCam = false;
        bool visibleOrthoCam = false;


        foreach (Renderer r in renderObjects)
        {
            if (r)
            {
                DORDAVIA_FadeManager fadeManager = r.GetComponent<DORDAVIA_FadeManager>();

                // A deactivated object reports empty bounds at the origin, so its bounds are kept from
                // while it was active, relative to its position.
                if (r.gameObject.activeInHierarchy || !relativeBounds.ContainsKey(r))
                {
                    // Refreshed on every tick while active, so the stored offset tracks changes in
                    // size or pivot.
                    relativeBounds[r] = new Bounds(r.bounds.center - r.transform.position, r.bounds.size);
                }

                Bounds bounds = new Bounds(r.transform.position + relativeBounds[r].center, relativeBounds[r].size);

                visibleCam = TestPlanesAABB(frustumPlanes, bounds);


                if (useOrthoCamera)
                {
                    visibleOrthoCam = TestPlanesAABB(frustumPlanesOrtho, bounds);
                }


                // SqrDistance is zero when the offset camera point lies inside the box. The
                // perspective test needs both range and frustum, while the orthographic frustum
                // alone is enough.
                if ((bounds.SqrDistance(activeCamera.transform.position + offset) < sqrRadius && visibleCam) ||
                    visibleOrthoCam)
                {
                    if (disableGameObject)
                    {
                        // Reactivated before the fade calls so the object can render while fading
                        // in.
                        r.gameObject.SetActive(true);
                    }

                    if (enableFading)
                    {
                        fadeManager.fadingInSpeed = fadingInSpeed;
                        fadeManager.SetVisible();
                    }
                    else
                    {
                        // Without fading, the manager switches visibility at once on every tick
                        // the object is in range.
                        fadeManager.SetVisibleImmediately();
                    }
                }
                else
                {
                    if (enableFading)
                    {
                        fadeManager.fadingOutSpeed = fadingOutSpeed;
                        fadeManager.SetInvisible();
                    }
                    else
                    {
                        fadeManager.SetInvisibleImmediately();
                    }

                    if (disableGameObject)
                    {
                        // With fading, the object stays active until the manager reports it is no
                        // longer visible, so the fade-out can finish first.
                        if (!fadeManager.isVisible)
                        {
                            r.gameObject.SetActive(false);
                        }
                        else
                        {
                            r.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }
	
    /// <summary>
    /// Thin wrapper over Unity's plane and box test; true when the box is inside or crosses every
    /// plane.
    /// </summary>
    bool TestPlanesAABB(Plane[] plane, Bounds bounds)
    {
        return GeometryUtility.TestPlanesAABB(plane, bounds);
    }


    /// <summary>
    /// Adds a renderer that matches any listed tag, has its layer bit set in layerMask and uses a
    /// material with a _Color property. For example, layer 8 gives 1 &lt;&lt; 8 = 256, which must
    /// be set in the mask.
    /// </summary>
    public void RegisterObject(Renderer r)
    {
        if (r)
        {
            for (int t = 0; t < tagsToCull.Count; t++)
            {
                if (r.CompareTag(tagsToCull[t]) && (layerMask.value & 1 << r.gameObject.layer) != 0 &&
                    r.GetComponent<Renderer>().material.HasProperty("_Color") && r)
                {
                    renderObjects.Add(r);

                    DORDAVIA_FadeManager fadeManager = r.GetComponent<DORDAVIA_FadeManager>();

                    if (!fadeManager)
                    {
                        // Every registered renderer gets a manager, which UpdateCull relies on
                        // when it calls the manager without a null check.
                        fadeManager = r.gameObject.AddComponent<DORDAVIA_FadeManager>();
                    }

                    fadeManager.fadingInSpeed = fadingInSpeed;
                    fadeManager.fadingOutSpeed = fadingOutSpeed;

                    if (enableFading)
                    {
                        fadeManager.SetVisible();
                    }
                    else
                    {
                        // Without fading, the renderer starts hidden until the next UpdateCull
                        // decides whether it should show.
                        r.enabled = false;
                    }
                }
            }
        }
    }

    public void UnregisterObject(Renderer r)
    {
        // Matches are gathered first and removed afterwards, because removing from the set while
        // enumerating it would throw. The relativeBounds entry is left in place.
        List<Renderer> rendToRemove = new List<Renderer>();

        foreach (Renderer rend in renderObjects)
        {
            if (rend == r)
            {
                rendToRemove.Add(rend);
            }
        }

        for (int i = 0; i < rendToRemove.Count; i++)
        {
            renderObjects.Remove(rendToRemove[i]);
        }
    }

    public void ResetCameras()
    {
        if (useAdditionalCameras)
        {
            // Each additional camera's first child is treated as its orthographic partner and is
            // turned off with it.
            foreach (Camera c in additionalCamera)
            {
                c.enabled = false;
                c.transform.GetChild(0).GetComponent<Camera>().enabled = false;
            }
        }


        mainCamera.enabled = true;

        activeCamera = mainCamera;

        if (useOrthoCamera && orthoCamera)
        {
            // Only runs if an orthographic camera was found in Start; it points orthoCamera back
            // at the main camera's first child after a switch moved it elsewhere.
            orthoCamera = mainCamera.transform.GetChild(0).GetComponent<Camera>();
            orthoCamera.enabled = true;
        }
    }

    /// <summary>
    /// Steps through -1, 0, 1, and so on. With two additional cameras the next ID after 1 is 2,
    /// which wraps to -1 and returns to the main camera.
    /// </summary>
    public void SwitchActiveCamera()
    {
        if (useAdditionalCameras)
        {
            activeCameraID += 1;
            SetActiveCamera(activeCameraID);
        }
    }

    public void SetActiveCamera(int cameraID)
    {
        if (useAdditionalCameras)
        {
            activeCameraID = cameraID;

            // Any ID beyond the end of the list wraps to the main camera.
            if (activeCameraID > additionalCamera.Count - 1)
            {
                activeCameraID = -1;
            }

            if (activeCameraID == -1)
            {
                ResetCameras();
            }
            else if (activeCameraID >= 0)
            {
                // Moving away from the main camera turns off the main camera and its orthographic
                // child.
                if (activeCameraID == 0)
                {
                    mainCamera.enabled = false;

                    if (useOrthoCamera)
                    {
                        orthoCamera.enabled = false;
                    }

                    additionalCamera[activeCameraID].enabled = true;
                    additionalCamera[activeCameraID].transform.GetChild(0).GetComponent<Camera>().enabled = true;
                }
                else
                {
                    // Only the camera at ID - 1 is turned off, which matches one-step switching as
                    // done by SwitchActiveCamera.
                    additionalCamera[activeCameraID - 1].enabled = false;
                    additionalCamera[activeCameraID - 1].transform.GetChild(0).GetComponent<Camera>().enabled = false;
                    additionalCamera[activeCameraID].enabled = true;
                    additionalCamera[activeCameraID].transform.GetChild(0).GetComponent<Camera>().enabled = true;
                }

                activeCamera = additionalCamera[activeCameraID];

                if (useOrthoCamera)
                {
                    // The culling pass then uses the new camera's first child for the orthographic
                    // test.
                    orthoCamera = activeCamera.transform.GetChild(0).GetComponent<Camera>();
                }
            }
        }
    }

    /// <summary>
    /// When additional cameras are off, activeCamera is always the main camera, so both branches
    /// agree.
    /// </summary>
    public Camera GetActiveCamera()
    {
        if (useAdditionalCameras)
        {
            return activeCamera;
        }
        else
        {
            return mainCamera;
        }
    }

    public int GetActiveCameraID()
    {
        return activeCameraID;
    }

    void DrawFrustum(Camera cam)
    {
        Vector3[] nearCorners = new Vector3[4];
        Vector3[] farCorners = new Vector3[4];
        Plane[] camPlanes = GeometryUtility.CalculateFrustumPlanes(cam);

        // Unity's plane order is left, right, bottom, top, near, far. Swapping 1 and 2 gives left,
        // bottom, right, top, so neighbouring indices are sides that meet at a corner.
        Plane temp = camPlanes[1];
        camPlanes[1] = camPlanes[2];
        camPlanes[2] = temp;

        for (int i = 0; i < 4; i++)
        {
            // Each corner is where the near or far plane meets two adjacent side planes.
            nearCorners[i] = Plane3Intersect(camPlanes[4], camPlanes[i], camPlanes[(i + 1) % 4]);
            farCorners[i] = Plane3Intersect(camPlanes[5], camPlanes[i], camPlanes[(i + 1) % 4]);
        }

        for (int i = 0; i < 4; i++)
        {
            // Lines last one frame, so a caller has to redraw them every frame.
            Debug.DrawLine(nearCorners[i], nearCorners[(i + 1) % 4], Color.red, Time.deltaTime, false);
            Debug.DrawLine(farCorners[i], farCorners[(i + 1) % 4], Color.blue, Time.deltaTime, false);
            Debug.DrawLine(nearCorners[i], farCorners[i], Color.yellow, Time.deltaTime, false);
        }
    }

    /// <summary>
    /// Solves for the point that lies on all three planes (normal·x + distance = 0). If the normals
    /// are coplanar the denominator is zero and the result is not finite.
    /// </summary>
    Vector3 Plane3Intersect(Plane p1, Plane p2, Plane p3)
    {
        return
                ((-p1.distance * Vector3.Cross(p2.normal, p3.normal)) +
                (-p2.distance * Vector3.Cross(p3.normal, p1.normal)) +
                (-p3.distance * Vector3.Cross(p1.normal, p2.normal))) /
                (Vector3.Dot(p1.normal, Vector3.Cross(p2.normal, p3.normal)));
    }
}

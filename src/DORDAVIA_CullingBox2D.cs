/*
 * Culls sprites under a chosen root object against an orthographic camera's view box. Start
 * collects the sprite renderers whose tag and layer match, gives each a DORDAVIA_FadeManager, and
 * then schedules UpdateCull to repeat every cullingCheckRateInSeconds. Each tick rebuilds the
 * frustum planes from the clamped orthographic size and tests each registered sprite's bounds
 * against them. It then tells the sprite's fade manager to show or hide it, and can also activate
 * or deactivate the whole game object. RegisterObject and UnregisterObject let other code add
 * sprites to, or drop them from, the set that the ticks walk.
 */
using System.Collections.Generic;
using UnityEngine;

public class DORDAVIA_CullingBox2D : MonoBehaviour
{
	[Header("This should hold a root game object, e.g. _World or _ROOT2D or _Scene")]
	public Transform parentRootTransform;
	[Header("If this field is left empty, the default tag will be 'Untagged'")]
	[Header("Objects with tags listed here will be culled (CHILDREN OF ROOT GAME OBJECT!)")]
	public List<string> tagsToCull;
	[Header("Disable game object (and its children) instead of sprite renderer?")]
	public bool disableGameObject;
	/// <summary>
	/// Scratch array that Start reuses for each transform's renderers; only renderObjects persists.
	/// </summary>
	SpriteRenderer[] children;
	/// <summary>
	/// Registered sprites, held in a set so the repeated registrations made in Start collapse to
	/// one entry each.
	/// </summary>
	HashSet<SpriteRenderer> renderObjects;
	/// <summary>
	/// Per-sprite bounds with the center stored as an offset from the sprite's transform position,
	/// so an inactive sprite can still be tested where it now stands.
	/// </summary>
	Dictionary<SpriteRenderer, Bounds> relativeBounds = new Dictionary<SpriteRenderer, Bounds>();
	Transform thisTransform;
	Camera camera2D;
	Plane[] frustumPlanes;
	[Header("Objects with layers listed here will be culled (CHILDREN OF ROOT GAME OBJECT!)")]
	public LayerMask layerMask = _defaultMask;
	[Header("How often do you want to refresh the 'culling box' (Mobile: >= 0.1)")]
	public float cullingCheckRateInSeconds = 0.03f;
	[Header("Enable fading (Rendering mode: Transparent / Sprite shader required)")]
	public bool enableFading = true;
	[Header("Fade-In speed")]
	public float fadingInSpeed = 2f;
	[Header("Fade-Out speed")]
	public float fadingOutSpeed = 5f;
	[Header("Orthographic camera size")]
	[Range(0, 250)]
	public int size = 10;
	int maxOrthoCameraSize = 250;

	void ForceQuit()
	{
		// Application.Quit does not return from the caller, so Start keeps running after this
		// call, and in the editor it has no effect.
		Application.Quit();
	}

	void Start()
	{
		thisTransform = transform;
		camera2D = thisTransform.GetComponent<Camera>();
		renderObjects = new HashSet<SpriteRenderer>();

		if(!camera2D)
		{
			Debug.LogError("You need to add this script to your MAIN CAMERA! \nIf you are not sure on how to set this up, pleaser refer to the manual or watch the tutorial video!", this);
			ForceQuit();
		}

		Transform rootTransform = parentRootTransform;

		if(!rootTransform)
		{
			Debug.LogError("Parent Root Transform is missing! \n This field needs a root game object from your hierarchy, e.g. _World or _Scene", this);
			ForceQuit();
		}

		// An empty list would register nothing, since RegisterObject only adds sprites whose tag
		// matches an entry.
		if(tagsToCull.Count == 0)
		{
			tagsToCull = new List<string>(new string[] {"Untagged"});
		}

		if(rootTransform && rootTransform.childCount > 0)
		{
			// By default only active objects are returned, so sprites inactive at start are not
			// registered here. Each transform's subtree is searched again, so a sprite two levels
			// down is registered once per ancestor, and the set keeps one copy.
			Transform[] tChildren = rootTransform.gameObject.GetComponentsInChildren<Transform>();
			for(int i = 0; i < tChildren.Length; i++)
			{
				if(tChildren[i])
				{
					children = tChildren[i].gameObject.GetComponentsInChildren<SpriteRenderer>();
					for(int j = 0; j < children.Length; j++)
					{
						RegisterObject(children[j]);
					}
				}
			}
		}

		// A delay of 0 runs the first check at once, and the default 0.03 s gives about 33 checks
		// per second regardless of frame rate. The method is found by its name string.
		InvokeRepeating("UpdateCull", 0, cullingCheckRateInSeconds);
	}

	void UpdateCull()
	{
		// Applied every tick so inspector edits to size take effect live, and a value of 300 would
		// become 250.
		camera2D.orthographicSize = Mathf.Clamp(size, 0, maxOrthoCameraSize);
		frustumPlanes = GeometryUtility.CalculateFrustumPlanes(camera2D);

		foreach(SpriteRenderer renderer in renderObjects)
		{
			if(renderer)
			{
				DORDAVIA_FadeManager fadeManager = renderer.GetComponent<DORDAVIA_FadeManager>();

				// A deactivated object reports empty bounds at the origin, so its bounds are kept from
				// while it was active, relative to its position.
				if(renderer.gameObject.activeInHierarchy || !relativeBounds.ContainsKey(renderer))
				{
					// Example: bounds centered at (5,3,0) with the sprite at (4,3,0) store the
					// offset (1,0,0). If the sprite then moves to (10,0,0) while inactive, the box
					// is placed at (11,0,0).
					relativeBounds[renderer] = new Bounds(renderer.bounds.center - renderer.transform.position, renderer.bounds.size);
				}

				Bounds bounds = new Bounds(renderer.transform.position + relativeBounds[renderer].center, relativeBounds[renderer].size);

				// The test passes for a box inside or overlapping the frustum, so a sprite that is
				// only partly on screen counts as visible.
				if(GeometryUtility.TestPlanesAABB(frustumPlanes, bounds))
				{
					if(disableGameObject)
					{
						renderer.gameObject.SetActive(true);
					}

					if(enableFading)
					{
						fadeManager.fadingInSpeed = fadingInSpeed;
						fadeManager.SetVisible();
					} else {
						fadeManager.SetVisibleImmediately();	
					}
				}
				else
				{
					if(enableFading)
					{
						fadeManager.fadingOutSpeed = fadingOutSpeed;
						fadeManager.SetInvisible();
					} else {
						fadeManager.SetInvisibleImmediately();
					}

					// With fading on, the object stays active until a later tick finds that the
					// fade manager no longer reports isVisible, which lets the fade-out play
					// first.
					if(disableGameObject)
					{
						if(enableFading)
						{
							if(!fadeManager.isVisible)
							{
								renderer.gameObject.SetActive(false);
							}
						} else {
							renderer.gameObject.SetActive(false);
						}						
					}
				}
			}
		}
	}

	public void RegisterObject(SpriteRenderer sr)
	{
		if(sr)
		{
			for(int i = 0; i < tagsToCull.Count; i++)
			{
				if(sr.CompareTag(tagsToCull[i]))
				{
					// Example: a sprite on layer 8 gives 1<<8 = 256 and passes only if bit 8 of
					// layerMask is set.
					if((((1 << sr.gameObject.layer) & layerMask) != 0))
					{
						// Sprites whose material lacks a _Color property are skipped and never get
						// a fade manager.
						if(sr.GetComponent<SpriteRenderer>().material.HasProperty("_Color"))
						{
							if(sr)
							{
								renderObjects.Add(sr);

								DORDAVIA_FadeManager fadeManager = sr.GetComponent<DORDAVIA_FadeManager>();

								if(!fadeManager)
								{
									fadeManager = sr.gameObject.AddComponent<DORDAVIA_FadeManager>();
								}

								fadeManager.fadingInSpeed = fadingInSpeed;
								fadeManager.fadingOutSpeed = fadingOutSpeed;

								// With fading off, the renderer starts disabled until UpdateCull's
								// first tick calls the fade manager.
								if(enableFading)
								{
									fadeManager.SetVisible();
								} else {
									sr.enabled = false;	
								}
							}
						}
					}
				}
			}
		}
	}

	public void UnregisterObject(SpriteRenderer sr)
	{
		// Matches are collected first and removed afterwards, because removing from a HashSet
		// while enumerating it throws. A sprite that is not in the set is ignored.
		List<SpriteRenderer> removeList = new List<SpriteRenderer>();

		foreach(SpriteRenderer r in renderObjects)
		{
			if(r == sr)
			{
				removeList.Add(r);
			}
		}

		foreach(SpriteRenderer r in removeList)
		{
			renderObjects.Remove(r);
		}
	}

	/// <summary>
	/// Draws the camera frustum as debug lines lasting one frame: red for the near rectangle, blue
	/// for the far one, and yellow for the edges joining them.
	/// </summary>
	void DrawFrustum(Camera cam)
	{
		Vector3[] near = new Vector3[4];
		Vector3[] far = new Vector3[4];
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);

		// swap [1] and [2] the order (left&right)
		Plane tmp = planes[1]; planes[1] = planes[2]; planes[2] = tmp;

		// Unity returns the planes as left, right, bottom, top, near, far. After the swap they run
		// left, bottom, right, top, so planes i and (i+1)%4 are adjacent sides that meet the near
		// or far plane at one corner.
		for (var i = 0; i < 4; i++)
		{
			near[i] = Plane3Intersect(planes[4], planes[i], planes[(i + 1) % 4]); // near corners on the created projection matrix
			far[i]  = Plane3Intersect(planes[5], planes[i], planes[(i + 1) % 4]); // far corners on the created projection matrix
		}

		for (var i = 0; i < 4; i++)
		{
			Debug.DrawLine(near[i], near[(i + 1) % 4], Color.red,    Time.deltaTime, false);
			Debug.DrawLine(far[i],  far[(i + 1) % 4],  Color.blue,   Time.deltaTime, false);
			Debug.DrawLine(near[i], far[i],            Color.yellow, Time.deltaTime, false);
		}
	}

	Vector3 Plane3Intersect(Plane p1, Plane p2, Plane p3)
	{       
		// Solves n·x + d = 0 for three planes at once with the triple-product formula. Parallel
		// planes make the dot product in the denominator zero.
		return ((-p1.distance * Vector3.Cross(p2.normal, p3.normal)) +
		        (-p2.distance * Vector3.Cross(p3.normal, p1.normal)) +
		        (-p3.distance * Vector3.Cross(p1.normal, p2.normal))) /
		       (Vector3.Dot(p1.normal, Vector3.Cross(p2.normal, p3.normal)));
	}

	static int _defaultMask = 1;
}

/*
 * Shows only the sprites under a root object that lie both inside a sphere around this object and
 * inside a perspective camera's frustum. Start finds the camera on this object or its children,
 * registers matching sprite renderers with a DORDAVIA_FadeManager each, and schedules UpdateCull.
 * Each tick sets the camera's field of view, rebuilds the frustum planes, and asks each sprite's
 * fade manager to show it when both tests pass and to hide it otherwise. It can also toggle the
 * game object. RegisterObject and UnregisterObject change the sprite set between ticks.
 */
using System.Collections.Generic;
using UnityEngine;

public class DORDAVIA_CullingSphere2D : MonoBehaviour
{
	[Header("This should hold a root game object, e.g. _World or _Scene")]
	public Transform parentRootTransform;
	[Header("If this field is left empty, the default tag will be 'Untagged'")]
	[Header("Objects with tags listed here will be culled (CHILDREN OF ROOT GAME OBJECT!)")]
	public List<string> tagsToCull;
	[Header("Disable game object instead of renderer?")]
	public bool disableGameObject;
	SpriteRenderer[] children;
	/// <summary>
	/// Registered sprites, held in a set so the repeated registrations made in Start collapse to
	/// one entry each.
	/// </summary>
	HashSet<SpriteRenderer> renderObjects;
	/// <summary>
	/// Per-sprite bounds with the center stored as an offset from the sprite's position, so an
	/// inactive sprite is tested where it now stands.
	/// </summary>
	Dictionary<SpriteRenderer, Bounds> relativeBounds = new Dictionary<SpriteRenderer, Bounds>();
	Transform thisTransform;
	Camera camera2D;
	Plane[] frustumPlanes;
	[Header("Objects with layers listed here will be culled (CHILDREN OF ROOT GAME OBJECT!)")]
	public LayerMask layerMask = _defaultMask;
	[Header("This is the radius of the culling sphere")]
	public float cullingRadius = 30;
    [Header("How often do you want the culling circle to be refreshed")]
	public float cullingCheckRateInSeconds = 0.03f;
	[Header("Enable fading (Rendering mode: Transparent / Alpha blending shader required)")]
	public bool enableFading = true;
	[Header("Fade-In speed")]
	public float fadingInSpeed = 2f;
	[Header("Fade-Out speed")]
	public float fadingOutSpeed = 5f;
	[Header("Field of view")]
	[Range(0, 180)]
	public float fov = 60;

	void ForceQuit()
	{
		Application.Quit();
	}

	void Start()
	{
		thisTransform = transform;
		// The search checks this object before its children. The sphere is centered on this
		// transform, not on the camera's.
		camera2D = thisTransform.GetComponentInChildren<Camera>();
		renderObjects = new HashSet<SpriteRenderer>();

		if(!camera2D)
		{
			Debug.LogError("You need to add this script to your 2D PLAYER/SPRITE (NOT MAIN CAMERA)! \nIf you are not sure on how to set this up, pleaser refer to the manual!", this);
			// Application.Quit does not stop Start, so the code below still runs, and in the
			// editor the call has no effect.
			ForceQuit();
		}

		Transform rootTransform = parentRootTransform;

		if(!rootTransform)
		{
			Debug.LogError("Parent Root Transform is missing! \n This field needs a root game object from your hierarchy, e.g. _World or _Scene", this);
			ForceQuit();
		}

		if(tagsToCull.Count == 0)
		{
			tagsToCull = new List<string>(new string[] {"Untagged"});
		}

		if(rootTransform && rootTransform.childCount > 0)
		{
			// Only active objects are returned, and nested sprites are found once per ancestor,
			// which the set absorbs.
			Transform[] tempChildren = rootTransform.gameObject.GetComponentsInChildren<Transform>();
			for(int i = 0; i < tempChildren.Length; i++)
			{
				if(tempChildren[i])
				{
					children = tempChildren[i].gameObject.GetComponentsInChildren<SpriteRenderer>();
					for(int j = 0; j < children.Length; j++)
					{
						RegisterObject(children[j]);
					}
				}
			}
		}

		// The first check runs at once and then repeats at the given rate, found by the method's
		// name string.
		InvokeRepeating("UpdateCull", 0, cullingCheckRateInSeconds);
	}

	void UpdateCull()
	{
		// The value is in degrees and is applied every tick, so a value of 200 would become 180.
		camera2D.fieldOfView = Mathf.Clamp(fov, 0, 180);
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
					relativeBounds[renderer] = new Bounds(renderer.bounds.center - renderer.transform.position, renderer.bounds.size);
				}

				Bounds bounds = new Bounds(renderer.transform.position + relativeBounds[renderer].center, relativeBounds[renderer].size);

				// SqrDistance is 0 for a point inside the box and otherwise the squared gap to its
				// nearest point, so no square root is needed. With a radius of 30 (900), a box 20
				// units away gives 400 and passes, while one 31 units away gives 961 and fails.
				// The frustum test runs only when the sphere test passes.
				if(bounds.SqrDistance(thisTransform.position) < cullingRadius * cullingRadius && GeometryUtility.TestPlanesAABB(frustumPlanes, bounds))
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
					}else{
						fadeManager.SetInvisibleImmediately();
					}

					// With fading on, deactivation waits for a tick where the fade manager no
					// longer reports isVisible.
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
					// Example: layer 8 gives 1<<8 = 256 and passes only if bit 8 of layerMask is
					// set.
					if((((1 << sr.gameObject.layer) & layerMask) != 0))
					{
						// Sprites whose material lacks a _Color property are never registered.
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

								// With fading off, the renderer stays disabled until the first
								// UpdateCull tick calls the fade manager.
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
		// Removal waits until enumeration ends, because changing a HashSet during foreach throws.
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
	/// Draws the camera frustum as one-frame debug lines: red for the near rectangle, blue for the
	/// far one, and yellow for the joining edges.
	/// </summary>
	void DrawFrustum(Camera cam)
	{
		Vector3[] near = new Vector3[4];
		Vector3[] far = new Vector3[4];
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes (cam);
		// The swap turns the left, right, bottom, top order into left, bottom, right, top, so
		// consecutive planes are adjacent sides that share a corner.
		Plane tmp = planes[1]; planes[1] = planes[2]; planes[2] = tmp;

		for (var i = 0; i < 4; i++)
		{
			near[i] = Plane3Intersect(planes[4], planes[i], planes[(i + 1) % 4]);
			far[i]  = Plane3Intersect(planes[5], planes[i], planes[(i + 1) % 4]);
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
		// Intersects three planes of the form n·x + d = 0. Parallel planes make the denominator
		// zero.
		return ((-p1.distance * Vector3.Cross(p2.normal, p3.normal)) + (-p2.distance * Vector3.Cross(p3.normal, p1.normal)) + (-p3.distance * Vector3.Cross(p1.normal, p2.normal))) / (Vector3.Dot(p1.normal, Vector3.Cross(p2.normal, p3.normal)));
	}

	static int _defaultMask = 1;
}

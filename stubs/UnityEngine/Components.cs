// A stand-in for the Unity engine: cameras, renderers, materials, colliders and audio sources,
// with only the members that this project calls. Nothing is drawn or heard.
using System;

namespace UnityEngine
{
    // Looks along +Z from its position: the stand-in has no rotation.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        // Half the view's height, as in the engine.
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
    }

    public class Material
    {
        readonly string[] propertyNames;
        public Color color = Color.white;

        public Material(params string[] propertyNames)
        {
            this.propertyNames = propertyNames;
        }

        public bool HasProperty(string name)
        {
            return Array.IndexOf(propertyNames, name) >= 0;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material("_Color");
        // The size of the box that bounds it, around its transform's position.
        public Vector3 size = Vector3.one;

        // As in the engine, an inactive object's renderer reports empty bounds at the origin.
        public Bounds bounds { get { return gameObject.activeInHierarchy ? new Bounds(transform.position, size) : new Bounds(); } }
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class Collider : Component
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = enabled;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

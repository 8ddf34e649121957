// A stand-in for the Unity engine: its vectors, bounds, planes, frustum tests, colours, layer
// masks and inspector attributes, with only the members that this project calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center; this.size = size;
        }

        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        // The squared distance from the point to the box: zero inside it.
        public float SqrDistance(Vector3 point)
        {
            Vector3 d = new Vector3(Outside(point.x, min.x, max.x), Outside(point.y, min.y, max.y), Outside(point.z, min.z, max.z));
            return Vector3.Dot(d, d);
        }

        static float Outside(float p, float low, float high)
        {
            return p < low ? low - p : p > high ? p - high : 0f;
        }
    }

    // The points x with Dot(normal, x) + distance = 0; the normal side is inside.
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            // A zero normal gives NaN components here, whereas Unity's Plane normalizes through
            // Vector3.Normalize and gets a zero normal.
            normal = inNormal / inNormal.magnitude;
            distance = -Vector3.Dot(normal, inPoint);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far, with their normals pointing into the view.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            // Only the camera's position is read, so the view always looks along +Z. Unity instead
            // builds the planes from the camera's full transform and projection.
            Vector3 p = camera.transform.position;
            Plane[] planes = new Plane[6];
            if (camera.orthographic)
            {
                float h = camera.orthographicSize, w = h * camera.aspect;
                planes[0] = new Plane(new Vector3(1f, 0f, 0f), p - new Vector3(w, 0f, 0f));
                planes[1] = new Plane(new Vector3(-1f, 0f, 0f), p + new Vector3(w, 0f, 0f));
                planes[2] = new Plane(new Vector3(0f, 1f, 0f), p - new Vector3(0f, h, 0f));
                planes[3] = new Plane(new Vector3(0f, -1f, 0f), p + new Vector3(0f, h, 0f));
            }
            else
            {
                // The side planes meet at the camera, leaning out by the half-angles of the view.
                float h = (float)Math.Tan(camera.fieldOfView * Math.PI / 360.0), w = h * camera.aspect;
                planes[0] = new Plane(new Vector3(1f, 0f, w), p);
                planes[1] = new Plane(new Vector3(-1f, 0f, w), p);
                planes[2] = new Plane(new Vector3(0f, 1f, h), p);
                planes[3] = new Plane(new Vector3(0f, -1f, h), p);
            }
            planes[4] = new Plane(new Vector3(0f, 0f, 1f), p + new Vector3(0f, 0f, camera.nearClipPlane));
            planes[5] = new Plane(new Vector3(0f, 0f, -1f), p + new Vector3(0f, 0f, camera.farClipPlane));
            return planes;
        }

        // Outside only when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z;
                if (Vector3.Dot(n, bounds.center) + plane.distance + reach < 0f) return false;
            }
            return true;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92f, 0.016f); } }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min; this.max = max;
        }
    }
}

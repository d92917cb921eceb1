/*
 * Stand-in for the Unity engine: colliders and ray casts. Each enabled collider of an active object
 * is a flat rectangle of its object's position and scale; a ray hits the nearest one along it.
 */
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class LayerMask
    {
        /// <summary>Only the built-in "Default" layer exists; any other name gives -1, as in Unity.</summary>
        public static int NameToLayer(string layerName) { return layerName == "Default" ? 0 : -1; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, -1);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d.z == 0) return false;
            float best = float.PositiveInfinity;
            foreach (GameObject go in Engine.LiveObjects)
            {
                Collider c = go.GetComponent<Collider>();
                if (c == null || !c.enabled || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                Vector3 centre = go.transform.position, half = go.transform.lossyScale / 2;
                float t = (centre.z - origin.z) / d.z;
                if (t < 0 || t > maxDistance || t > best) continue;
                Vector3 p = origin + d * t;
                if (Mathf.Abs(p.x - centre.x) > Mathf.Abs(half.x) || Mathf.Abs(p.y - centre.y) > Mathf.Abs(half.y)) continue;
                // On a tie the object made later, drawn last, wins.
                best = t;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }
    }
}

// Stand-in for Unity's Camera (projection only: Render draws nothing but runs the render callbacks and image effects), colliders and Physics.Raycast.
using System;
using System.Linq;

namespace UnityEngine {

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour {
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		float? mAspect;

		public static Camera main {
			// Only the tag is checked here. Unity takes only an enabled camera tagged MainCamera,
			// but this returns the first tagged one even if its enabled flag is off.
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
		}

		public int pixelWidth { get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width); } }
		public int pixelHeight { get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height); } }
		public float aspect { get { return mAspect ?? (float)pixelWidth / pixelHeight; } set { mAspect = value; } }
		/// <summary>
		/// The depthBuffer argument is ignored in this stub.
		/// </summary>
		public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { targetTexture = colorBuffer.owner; }

		/// <summary>
		/// Unlike Unity, whose CopyFrom also sets this camera's layer to the other camera's, this
		/// leaves the layer as it was.
		/// </summary>
		public void CopyFrom(Camera other) {
			fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
			orthographicSize = other.orthographicSize; orthographic = other.orthographic; depth = other.depth;
			cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture; rect = other.rect; mAspect = other.mAspect;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}

		/// <summary>Nothing is drawn; the camera's render callbacks still run as around a real render.</summary>
		public void Render() {
			foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
				gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			// Image effects: each enabled behaviour's OnRenderImage in turn, the first given the rendered image,
			// each the one before's output, the last writing to the target (null: the screen).
			var effects = GetComponents<MonoBehaviour>().Where(b => b.enabled && !b.destroyed)
				.Select(b => (b, m: b.GetType().GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null)))
				.Where(e => e.m != null).ToList();
			RenderTexture src = effects.Count == 0 ? null : new RenderTexture(pixelWidth, pixelHeight, 24);
			for (int i = 0; i < effects.Count; i++) {
				RenderTexture dest = i == effects.Count - 1 ? targetTexture : new RenderTexture(pixelWidth, pixelHeight, 0);
				Engine.Invoke(effects[i].b, effects[i].m, new object[] { src, dest });
				src = dest;
			}
		}

		// Half extents of the view at distance 1 (perspective) or absolute (orthographic).
		Vector2 HalfView(float z) {
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfView(local.z);
			return new Vector3((local.x / half.x + 1f) * 0.5f, (local.y / half.y + 1f) * 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			Vector2 half = HalfView(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ScreenToViewportPoint(Vector3 position) {
			return new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position) {
			return new Vector3(position.x * pixelWidth + rect.x * Screen.width, position.y * pixelHeight + rect.y * Screen.height, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 vp = ScreenToViewportPoint(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(vp.x, vp.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : near - transform.position;
			return new Ray(near, dir);
		}
	}

	/// <summary>
	/// Only distance and collider are filled in this stub, while Unity's RaycastHit also gives
	/// point, normal and more.
	/// </summary>
	public struct RaycastHit {
		public float distance;
		public Collider collider;
	}

	public abstract class Collider : Component {
		[SerializeField] bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		internal abstract bool LocalHit(Vector3 origin, Vector3 dir, out float t);
		internal abstract Bounds LocalBounds { get; }

		/// <summary>The world-space box around the collider's local bounds.</summary>
		public Bounds bounds {
			get {
				Bounds lb = LocalBounds;
				Vector3 c = lb.center, e = lb.extents;
				Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			// A ray that starts inside a box or sphere still hits here, at its far side, because
			// LocalHit falls back to the exit distance. Unity's raycasts do not detect a collider
			// the ray starts inside.
			if (!LocalHit(o, d, out float t) || t < 0) return false;
			Vector3 point = transform.TransformPoint(o + d * t);
			float dist = Vector3.Distance(ray.origin, point);
			if (dist > maxDistance) return false;
			hitInfo = new RaycastHit { distance = dist, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
		internal override bool LocalHit(Vector3 o, Vector3 d, out float t) {
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			for (int i = 0; i < 3; i++) {
				if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) { t = 0; return false; } continue; }
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			t = tmin >= 0 ? tmin : tmax;
			return tmax >= tmin && tmax >= 0;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
		internal override bool LocalHit(Vector3 o, Vector3 d, out float t) {
			Vector3 oc = o - center;
			// In doubles: a far camera makes b * b and 4 * a * c nearly equal, and floats would lose the difference.
			double a = Vector3.Dot(d, d), b = 2.0 * ((double)oc.x * d.x + (double)oc.y * d.y + (double)oc.z * d.z);
			double c = (double)oc.x * oc.x + (double)oc.y * oc.y + (double)oc.z * oc.z - (double)radius * radius, disc = b * b - 4 * a * c;
			t = 0;
			if (disc < 0) return false;
			double s = Math.Sqrt(disc), t1 = (-b - s) / (2 * a), t2 = (-b + s) / (2 * a);
			t = (float)(t1 >= 0 ? t1 : t2);
			return t >= 0;
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~4;
		/// <summary>The nearest hit among the enabled colliders of active scene objects in the layer mask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (GameObject go in Engine.SceneObjects()) {
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
					if (c is Collider col && col.enabled && !col.destroyed && col.Raycast(ray, out RaycastHit h, maxDistance) && (!any || h.distance < hitInfo.distance)) {
						hitInfo = h; any = true;
					}
			}
			return any;
		}
	}
}

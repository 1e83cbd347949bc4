// Stand-in for Unity's rendering types (Renderer, MeshRenderer, SkinnedMeshRenderer, ParticleSystemRenderer, Material, Shader, Mesh, CombineInstance, LineRenderer, ParticleSystem, LensFlare, FlareLayer): nothing is drawn, the settings are kept as state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sFound = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			Shader s;
			if (!sFound.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				sFound[name] = s;
			}
			return s;
		}

		// Every shader runs here: nothing is drawn, so nothing is unsupported.
		public bool isSupported { get { return true; } }

		// A shader with no Queue tag renders in the Geometry queue.
		public int renderQueue { get { return 2000; } }
	}

	public enum MaterialPropertyType { Float }

	public class Material : Object
	{
		Shader mShader;
		int mRenderQueue = -1;
		readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		// The renderer whose instance this is (set when Renderer.material copies a shared material).
		internal Renderer instanceOwner;

		public Material(Shader shader)
		{
			mShader = shader;
			name = string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			mShader = source.mShader;
			mRenderQueue = source.mRenderQueue;
			foreach (KeyValuePair<string, float> p in source.mFloats) mFloats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in source.mColors) mColors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.mTextures) mTextures[p.Key] = p.Value;
		}

		public Shader shader
		{
			get { return mShader; }
			set { mShader = value; }
		}

		// -1 means "as the shader says", as in Unity.
		public int renderQueue
		{
			get { return mRenderQueue >= 0 ? mRenderQueue : (mShader != null ? mShader.renderQueue : 2000); }
			set { mRenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }

		// The names of the floats set on this material (Unity also lists the shader's own).
		public string[] GetPropertyNames(MaterialPropertyType type) { return new List<string>(mFloats.Keys).ToArray(); }

		public float GetFloat(string propertyName)
		{
			float v;
			return mFloats.TryGetValue(propertyName, out v) ? v : 0f;
		}

		// Colors and vectors share one store, as in Unity, so SetVector then GetColor reads the same value.
		public void SetColor(string propertyName, Color value) { mColors[propertyName] = value; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return mColors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetVector(string propertyName, Vector4 value)
		{
			mColors[propertyName] = new Color(value.x, value.y, value.z, value.w);
		}

		public Vector4 GetVector(string propertyName)
		{
			Color c = GetColor(propertyName);
			return new Vector4(c.r, c.g, c.b, c.a);
		}

		public void SetTexture(string propertyName, Texture value) { mTextures[propertyName] = value; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return mTextures.TryGetValue(propertyName, out t) ? t : null;
		}
	}

	public class Renderer : Component
	{
		static Material sDefault;
		// Serialized like Unity's, so Instantiate copies them.
		[SerializeField] Material[] mShared;
		[SerializeField] bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		// A renderer starts with the built-in default material, as imported meshes and primitives do.
		Material[] Shared
		{
			get
			{
				if (mShared == null)
				{
					if (sDefault == null)
					{
						sDefault = new Material(Shader.Find("Standard"));
						sDefault.name = "Default-Material";
					}
					mShared = new Material[] { sDefault };
				}
				return mShared;
			}
		}

		public Material sharedMaterial
		{
			get { Material[] s = Shared; return s.Length > 0 ? s[0] : null; }
			set
			{
				Material[] s = (Material[])Shared.Clone();
				if (s.Length == 0) s = new Material[1];
				s[0] = value;
				mShared = s;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Shared.Clone(); }
			set { mShared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The first read copies a shared material into an instance owned by this renderer; later reads
		// give that same instance. A copy made for another renderer (e.g. the original of an
		// Instantiate) is copied again.
		Material Own(Material[] s, int i)
		{
			Material m = s[i];
			if (m == null || m.instanceOwner == this)
				return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.instanceOwner = this;
			s[i] = copy;
			return copy;
		}

		public Material material
		{
			get
			{
				Material[] s = (Material[])Shared.Clone();
				if (s.Length == 0) return null;
				Material m = Own(s, 0);
				mShared = s;
				return m;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] s = (Material[])Shared.Clone();
				for (int i = 0; i < s.Length; i++) Own(s, i);
				mShared = s;
				return (Material[])s.Clone();
			}
			set { sharedMaterials = value; }
		}

		// No mesh data is kept, so the bounds are a unit box placed and scaled by the transform.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Mesh sharedMesh;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		int mSubMeshCount = 1;

		public Mesh() { name = string.Empty; }

		public int subMeshCount
		{
			get { return mSubMeshCount; }
			set { mSubMeshCount = Math.Max(1, value); }
		}

		// Vertices and bind poses are appended per instance; without matrices vertices stay in each
		// mesh's own space. A renderer's bones line up with the appended bind poses.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> all = new List<Vector3>();
			List<Matrix4x4> poses = new List<Matrix4x4>();
			int count = 0;
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null) continue;
				all.AddRange(c.mesh.vertices);
				poses.AddRange(c.mesh.bindposes);
				count++;
			}
			vertices = all.ToArray();
			bindposes = poses.ToArray();
			subMeshCount = mergeSubMeshes ? 1 : count;
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] mPositions = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, 1f) };

		public int positionCount
		{
			get { return mPositions.Length; }
			set
			{
				Vector3[] p = new Vector3[Math.Max(0, value)];
				Array.Copy(mPositions, p, Math.Min(p.Length, mPositions.Length));
				mPositions = p;
			}
		}

		public void SetVertexCount(int count) { positionCount = count; }

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= mPositions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index);
				return;
			}
			mPositions[index] = position;
		}

		public Vector3 GetPosition(int index) { return mPositions[index]; }
	}

	// Unity gives every particle system its renderer.
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public float startSpeed = 5f;
		[SerializeField] float mShapeRadius = 1f;
		bool mPlaying;

		// Like Unity's module structs, this points at the live system.
		public struct ShapeModule
		{
			readonly ParticleSystem mSystem;
			internal ShapeModule(ParticleSystem system) { mSystem = system; }
			public float radius
			{
				get { return mSystem.mShapeRadius; }
				set { mSystem.mShapeRadius = value; }
			}
		}

		public ShapeModule shape { get { return new ShapeModule(this); } }

		public bool isPlaying { get { return mPlaying; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Affected(withChildren)) p.mPlaying = true;
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Affected(withChildren)) p.mPlaying = false;
		}

		ParticleSystem[] Affected(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}

	// Lets a camera draw lens flares; holds nothing here.
	public class FlareLayer : Behaviour { }

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}
}

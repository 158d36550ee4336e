// Stands in for the Unity engine (UnityEngine), headless: renderers, meshes, materials, textures, sprites, audio,
// animators, particle systems and terrain. Nothing is drawn or played; each holds the values it is given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		/// <summary>m_Material is this renderer's own copy (not carried to clones, like Unity's material instance).</summary>
		[NonSerialized]
		bool m_OwnMaterial;

		public bool enabled { get; set; } = true;

		/// <summary>
		/// This renderer's own material: on first use a copy of the material it was given (or a blank one), so a
		/// change does not reach other renderers sharing it, as in Unity.
		/// </summary>
		public Material material
		{
			get
			{
				if (!m_OwnMaterial)
				{
					m_Material = m_Material == null ? new Material() : (Material)Object.Instantiate(m_Material);
					m_OwnMaterial = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_OwnMaterial = true;
			}
		}

		public string sortingLayerName { get; set; } = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class TrailRenderer : Renderer
	{
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		private Mesh m_Mesh;

		/// <summary>As in Unity, a mesh is made on first access when none is set.</summary>
		public Mesh mesh
		{
			get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
			set { m_Mesh = value; }
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];

		public int[] triangles { get; set; } = new int[0];
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public class AudioSource : Behaviour
	{
		internal bool m_Playing;

		public float dopplerLevel { get; set; } = 1f;

		public float minDistance { get; set; } = 1f;

		public float maxDistance { get; set; } = 500f;

		public AudioRolloffMode rolloffMode { get; set; }

		public float volume { get; set; } = 1f;

		/// <summary>Nothing is heard; the source only notes that it plays.</summary>
		public void Play()
		{
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}

	/// <summary>Keeps the parameters set on it; there is no animation.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}
	}

	public class ParticleSystem : Component
	{
	}

	public class Terrain : Behaviour
	{
	}
}

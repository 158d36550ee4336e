// Stands in for the Unity engine (UnityEngine), headless: Component (a part of a GameObject, with the Unity 4
// shortcuts collider/renderer/particleSystem/camera) and Behaviour (a component that can be enabled).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		/// <summary>Null for a component made with new rather than AddComponent.</summary>
		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

		public Collider collider { get { return m_GameObject == null ? null : m_GameObject.GetComponent<Collider>(); } }

		public Renderer renderer { get { return m_GameObject == null ? null : m_GameObject.GetComponent<Renderer>(); } }

		public ParticleSystem particleSystem { get { return m_GameObject == null ? null : m_GameObject.GetComponent<ParticleSystem>(); } }

		public Camera camera { get { return m_GameObject == null ? null : m_GameObject.GetComponent<Camera>(); } }

		internal override string GetName()
		{
			return m_GameObject == null ? base.GetName() : m_GameObject.name;
		}

		internal override void SetName(string value)
		{
			if (m_GameObject == null)
				base.SetName(value);
			else
				m_GameObject.name = value;
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject == null ? null : m_GameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Disabling stops Update/LateUpdate/FixedUpdate and runs OnDisable; enabling runs OnEnable.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				Lifecycle.SyncComponent(this);
			}
		}
	}
}

// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// MonoBehaviour, Transform, Renderer, TextAsset, Resources): a plain replacement with only the
// members that the game calls, driven by the loop in EngineLoop.cs. It is not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		/// <summary>Removes a component from its GameObject and stops its coroutines.</summary>
		public static void Destroy(Object obj)
		{
			var component = (Component)obj;
			component.gameObject.components.Remove(component);
			component.destroyed = true;
			EngineLoop.StopCoroutines(owner => owner == component);
		}

		/// <summary>All components of type T on active GameObjects.</summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return EngineLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
		}

		public static implicit operator bool(Object obj)
		{
			return obj is not null && !obj.destroyed;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			EngineLoop.objects.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Adds the component and calls its Awake at once; Start runs before the next frame.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Send(behaviour, "Awake");
				EngineLoop.pendingStarts.Add(behaviour);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>This object's components of type T, then those of its children, depth first.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		/// <summary>Deactivating stops the coroutines of every behaviour that is no longer active.</summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
			if (!value)
			{
				EngineLoop.StopCoroutines(owner => !owner.gameObject.activeInHierarchy);
			}
		}

		/// <summary>Calls the parameterless method of that name on every component that has one.</summary>
		public void SendMessage(string methodName)
		{
			foreach (var component in components.ToArray())
			{
				Send(component, methodName);
			}
		}

		internal static void Send(Component component, string methodName)
		{
			var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			method?.Invoke(component, null);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.GetComponentsInChildren<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		/// <summary>Runs the routine at once up to its first yield, then on the engine loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine);
		}
	}

	/// <summary>Position and hierarchy. World positions add up the parents' local positions (no
	/// rotation or scale), which is all a flat grid board needs.</summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position, as in Unity.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				var world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}
	}

	public class Renderer : Component
	{
		public int sortingOrder;
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/PATH.txt beside the program.</summary>
		public static T Load<T>(string path) where T : Object
		{
			return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt"))) as T;
		}
	}
}

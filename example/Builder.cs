// Scene-building helpers of the example: objects, placeholder art, prefabs and the loader that fills unset references.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Builder {
	static readonly Assembly game = typeof(GameMaster).Assembly;

	/// <summary>A scene object (or a prefab's child when parent belongs to a prefab): parented, then components added in order.</summary>
	public static GameObject Obj(string name, Transform parent = null, params Type[] components) { return Setup(new GameObject(name), parent, components); }

	/// <summary>The same with a RectTransform.</summary>
	public static GameObject Ui(string name, Transform parent = null, params Type[] components) { return Setup(new GameObject(name, typeof(RectTransform)), parent, components); }

	static GameObject Setup(GameObject go, Transform parent, Type[] components) {
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>A blank named placeholder asset (a Texture2D is 4x4, a Material has the Standard shader).</summary>
	public static T Blank<T>(string name) where T : Object { return (T)Blank(typeof(T), name); }

	static Object Blank(Type t, string name) {
		Object a = t == typeof(Texture2D) ? new Texture2D(4, 4) : t == typeof(Material) ? new Material(Shader.Find("Standard")) : (Object)Activator.CreateInstance(t, true);
		a.name = name;
		return a;
	}

	/// <summary>A prefab (an object of no scene) registered under a Resources path.</summary>
	public static GameObject Prefab(string resourcesPath, string name) {
		GameObject go = Host.NewPrefab(name);
		Resources.Register(resourcesPath, go);
		return go;
	}

	/// <summary>As a scene file would: every unset serialized reference field of the game's scripts in root's hierarchy
	/// gets a fresh object of its type (a child named after the field, or a blank asset); arrays and lists are left.</summary>
	public static void Fill(GameObject root) { Fill(root, 0); }

	static void Fill(GameObject root, int depth) {
		if (depth > 2) return;
		foreach (Component c in root.GetComponentsInChildren<Component>(true))
			for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					Type ft = f.FieldType;
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || !typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || (f.GetValue(c) as Object) != null) continue;
					if (!typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject)) { f.SetValue(c, Blank(ft, f.Name)); continue; }
					bool ui = c.transform is RectTransform || ft.Namespace == "UnityEngine.UI" || ft == typeof(Canvas) || ft == typeof(RectTransform);
					GameObject go = ui ? Ui(f.Name, c.transform) : Obj(f.Name, c.transform);
					f.SetValue(c, ft == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(ft) ? (object)go.transform : go.AddComponent(ft));
					Fill(go, depth + 1);
				}
	}
}

public static class Scenes {
	/// <summary>Host.BuildScene: builds the named scene.</summary>
	public static void Build(string name) {
		if (name == "menu") MenuScene.Build();
		else LevelScenes.Build(name);
	}
}

// The start (stands in for the Unity player and the game's two scene files): Scenes registers and builds the
// scenes `Splash` (0) and `MainGame` (1).
//
// Content rule, by reflection over the RainbowBots assembly (so each class joins as soon as its file compiles):
//   - Splash: SplashScreenControl and the classes it uses (SplashUses), plus every concrete MonoBehaviour class
//     that calls DontDestroyOnLoad itself (the managers that live across scenes), except MainGameFirst's.
//   - MainGame: every other concrete MonoBehaviour class that is a panel (derives BasePanel) or a manager (has a
//     static field or property of its own type, the `Instance` pattern), minus the parts that live on prefabs
//     (OnPrefabs); MainGameFirst's classes come first, in that order.
// Each class sits on a root GameObject named after it. The inspector wiring (stubs/UnityEngine/Inspector.cs)
// then fills their null serialized fields. Values a saved scene would hold (store items, levels, prefabs...) go in
// stubs/Player/Content/<Area>.cs, one file an area, implementing that area's partial method below.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	public const string Splash = "Splash";
	public const string MainGame = "MainGame";

	// What SplashScreenControl needs in its scene besides the DontDestroyOnLoad managers.
	static readonly string[] SplashUses = { "SplashScreenControl", "TweenController" };

	// Panels or managers that are parts of prefabs, not objects of a scene.
	static readonly string[] OnPrefabs = { };

	// DontDestroyOnLoad managers that sit in MainGame, made (so woken) before the rest in this order, as the
	// project's script execution order would run them: panels and VSGamesListManager use VSManager in Awake.
	static readonly string[] MainGameFirst = { "VSManager", "VSUserManager", "VSGameManager", "VSGamesListManager" };

	public static void Register()
	{
		SceneManager.Register(Splash, 0, () => Build(Splash));
		SceneManager.Register(MainGame, 1, () => Build(MainGame));
	}

	static void Build(string scene)
	{
		SceneContent content = new SceneContent(scene);
		foreach (Type type in ClassesOf(scene))
			content.Add(type);
		Plugins(content);
		Progress(content);
		Cards(content);
		Match(content);
		Online(content);
		Screens(content);
	}

	// One per area; each is written in stubs/Player/Content/<Area>.cs.
	static partial void Plugins(SceneContent scene);
	static partial void Progress(SceneContent scene);
	static partial void Cards(SceneContent scene);
	static partial void Match(SceneContent scene);
	static partial void Online(SceneContent scene);
	static partial void Screens(SceneContent scene);

	// The game's classes placed in a scene, by the rule above, ordered by name (MainGameFirst's first).
	public static List<Type> ClassesOf(string scene)
	{
		Assembly game = Assembly.Load("RainbowBots");
		List<Type> behaviours = game.GetTypes()
			.Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(MonoBehaviour).IsAssignableFrom(t) && !OnPrefabs.Contains(t.Name))
			.OrderBy(t => t.Name, StringComparer.Ordinal)
			.ToList();
		if (scene == Splash)
			return behaviours.Where(t => SplashUses.Contains(t.Name) || CallsDontDestroyOnLoad(t) && !MainGameFirst.Contains(t.Name)).ToList();
		if (scene == MainGame)
			return behaviours.Where(t => (IsPanel(t) || IsManager(t)) && (!CallsDontDestroyOnLoad(t) || MainGameFirst.Contains(t.Name)))
				.OrderBy(t => (uint)Array.IndexOf(MainGameFirst, t.Name)).ToList();   // unlisted: -1, as uint last
		return new List<Type>();
	}

	static bool IsPanel(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType)
		{
			if (b.Name == "BasePanel")
				return true;
		}
		return false;
	}

	static bool IsManager(Type t)
	{
		const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		return t.GetFields(statics).Any(f => f.FieldType == t) || t.GetProperties(statics).Any(p => p.PropertyType == t);
	}

	// True if a method of the class itself calls Object.DontDestroyOnLoad (read from its IL: a `call` whose
	// member-reference token resolves to that method).
	static bool CallsDontDestroyOnLoad(Type t)
	{
		MethodInfo target = typeof(UnityEngine.Object).GetMethod("DontDestroyOnLoad");
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		foreach (MethodBase m in t.GetMethods(all).Cast<MethodBase>().Concat(t.GetConstructors(all)))
		{
			byte[] il = m.GetMethodBody()?.GetILAsByteArray();
			for (int i = 0; il != null && i + 4 < il.Length; i++)
			{
				int token = BitConverter.ToInt32(il, i + 1);
				if (il[i] != 0x28 || token >> 24 != 0x0A)
					continue;
				try
				{
					if (t.Module.ResolveMethod(token) == target)
						return true;
				}
				catch (ArgumentException)
				{
				}
			}
		}
		return false;
	}
}

// The scene being built, for the content files: its root objects by name.
public sealed class SceneContent
{
	public readonly string Name;

	public SceneContent(string name)
	{
		Name = name;
	}

	// A root object (the first of that name), or null.
	public GameObject Root(string name)
	{
		return Engine.RootObjects.FirstOrDefault(r => r.name == name);
	}

	// The component of class T on its root object, or null if T is not in this scene.
	public T Get<T>() where T : Component
	{
		GameObject root = Root(typeof(T).Name);
		return root != null ? root.GetComponent<T>() : null;
	}

	// A root object named after the class, carrying it.
	public Component Add(Type type)
	{
		return new GameObject(type.Name).AddComponent(type);
	}

	// A new child object.
	public GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// Fields of a component that the scene leaves None (see Engine.LeaveEmpty).
	public void None(Component component, params string[] fields)
	{
		Engine.LeaveEmpty(component, fields);
	}

	// A prefab asset (see Engine.CreatePrefab).
	public GameObject Prefab(string name)
	{
		return Engine.CreatePrefab(name);
	}
}

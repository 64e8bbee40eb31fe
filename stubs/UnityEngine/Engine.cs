// Stand-in for Unity (UnityEngine): the engine's inside — object registry, life cycle, messages, destroy, Instantiate, scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Component> Components = new List<Component>();
		internal static readonly List<WeakReference<Object>> Others = new List<WeakReference<Object>>();
		internal static readonly List<GameObject> Assets = new List<GameObject>();
		static readonly List<KeyValuePair<Object, double>> s_toDestroy = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_scenes = new List<KeyValuePair<string, AsyncOperation>>();
		internal static readonly Dictionary<string, GameObject[]> Scenes = new Dictionary<string, GameObject[]>();

		internal static void Register(GameObject go) { Objects.Add(go); }
		internal static void RegisterComponent(Component c) { Components.Add(c); }
		internal static void RegisterOther(Object o)
		{
			lock (Others)
			{
				if (Others.Count % 1024 == 1023) Others.RemoveAll(w => !w.TryGetTarget(out Object x) || x.m_destroyed);
				Others.Add(new WeakReference<Object>(o));
			}
		}

		internal static void MakeAsset(GameObject root)
		{
			foreach (GameObject g in root.Subtree(true).ToList())
			{
				g.m_asset = true;
				Objects.Remove(g);
				Assets.Add(g);
				foreach (Component c in g.m_components) Components.Remove(c);
			}
		}

		// ---- life cycle ----
		internal static void Activate(Component c)
		{
			if (c.m_destroyed) return;
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Messages.Send(c, "Awake", null);
			}
			if (c.IsEnabled && !c.m_destroyed && c.m_gameObject.activeInHierarchy) Enable(c);
		}
		internal static void Enable(Component c)
		{
			if (c.m_enabledCalled) return;
			c.m_enabledCalled = true;
			Messages.Send(c, "OnEnable", null);
		}
		internal static void Disable(Component c)
		{
			if (!c.m_enabledCalled) return;
			c.m_enabledCalled = false;
			Messages.Send(c, "OnDisable", null);
		}

		internal static void HierarchyActiveChanged(GameObject root, bool active)
		{
			// Only objects whose own activeSelf is true change their activeInHierarchy.
			List<GameObject> affected = new[] { root }.Concat(root.transform.m_children.SelectMany(t => Below(t.gameObject))).ToList();
			foreach (GameObject g in affected)
			{
				if (g.m_destroyed || g.activeInHierarchy != active) continue;
				foreach (Component c in g.m_components.ToList())
				{
					if (active && !g.activeInHierarchy) break;
					if (active) Activate(c);
					else Disable(c);
				}
				if (!active) Coroutines.StopOwnedBy(g);
			}
		}
		static IEnumerable<GameObject> Below(GameObject g)
		{
			if (!g.activeSelf) yield break;
			yield return g;
			foreach (Transform t in g.transform.m_children.ToList())
				foreach (GameObject x in Below(t.gameObject)) yield return x;
		}

		internal static void ActivateNew(GameObject root)
		{
			if (root.activeInHierarchy && root.Live) HierarchyActiveChanged(root, true);
		}

		// ---- the frame phases ----
		internal static void RunStarts()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<Component> ready = Components.Where(c => !c.m_started && c.m_awoken && !c.m_destroyed && c.m_enabledCalled).ToList();
				if (ready.Count == 0) return;
				foreach (Component c in ready)
				{
					if (c.m_started || c.m_destroyed || !c.m_enabledCalled) continue;
					c.m_started = true;
					MethodInfo m = Messages.Find(c.GetType(), "Start", 0);
					if (m == null) continue;
					if (m.ReturnType == typeof(System.Collections.IEnumerator) && c is MonoBehaviour mb)
						Coroutines.Start(mb, (System.Collections.IEnumerator)m.Invoke(c, null));
					else
						Messages.Invoke(c, m, null);
				}
			}
		}
		internal static void RunUpdates(string method)
		{
			foreach (Component c in Components.ToList())
			{
				if (!c.m_started || c.m_destroyed || !c.m_enabledCalled) continue;
				MethodInfo m = Messages.Find(c.GetType(), method, 0);
				if (m != null) Messages.Invoke(c, m, null);
			}
		}
		internal static void Broadcast(string method, object arg)
		{
			foreach (Component c in Components.ToList())
				if (!c.m_destroyed && c.m_awoken && c.m_gameObject.activeInHierarchy) Messages.Send(c, method, arg);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float delay)
		{
			if (!s_toDestroy.Any(p => ReferenceEquals(p.Key, o)))
				s_toDestroy.Add(new KeyValuePair<Object, double>(o, Time.s_time + delay));
		}
		internal static void RunDestroys()
		{
			List<KeyValuePair<Object, double>> due = s_toDestroy.Where(p => p.Value <= Time.s_time + 1e-6).ToList();
			foreach (var p in due) s_toDestroy.Remove(p);
			foreach (var p in due) if (!Object.Dead(p.Key)) DestroyNow(p.Key);
		}
		internal static void DestroyNow(Object o)
		{
			if (o is GameObject go) DestroyGameObject(go);
			else if (o is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead."); return; }
				DestroyComponent(c);
			}
			else o.m_destroyed = true;
		}
		static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed) return;
			List<GameObject> all = go.Subtree(true).ToList();
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToList()) Disable(c);
			foreach (GameObject g in all)
			{
				Coroutines.StopOwnedBy(g);
				foreach (Component c in g.m_components.ToList())
					if (c.m_awoken && !c.m_destroyed) Messages.Send(c, "OnDestroy", null);
			}
			Transform parent = go.transform.parent;
			if (parent != null) parent.m_children.Remove(go.transform);
			foreach (GameObject g in all)
			{
				g.m_destroyed = true;
				foreach (Component c in g.m_components) { c.m_destroyed = true; Components.Remove(c); }
				Objects.Remove(g);
				Assets.Remove(g);
			}
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			Disable(c);
			if (c is MonoBehaviour mb) Coroutines.Stop(mb);
			if (c.m_awoken) Messages.Send(c, "OnDestroy", null);
			c.m_destroyed = true;
			c.m_gameObject.m_components.Remove(c);
			Components.Remove(c);
		}

		internal static void Clear()
		{
			foreach (GameObject g in Objects.Where(g => g.transform.parent == null).ToList()) DestroyGameObject(g);
			foreach (GameObject g in Assets.ToList())
			{
				g.m_destroyed = true;
				foreach (Component c in g.m_components) c.m_destroyed = true;
			}
			Objects.Clear(); Components.Clear(); Assets.Clear();
			lock (Others) Others.Clear();
			s_toDestroy.Clear(); s_scenes.Clear(); Scenes.Clear();
			Coroutines.All.Clear();
		}

		// ---- finding ----
		internal static IEnumerable<Object> FindObjects(Type type, bool all)
		{
			if (typeof(GameObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(GameObject)))
				foreach (GameObject g in (all ? Objects.Concat(Assets) : Objects).ToList())
					if (!g.m_destroyed && (all || g.activeInHierarchy)) yield return g;
			foreach (GameObject g in (all ? Objects.Concat(Assets) : Objects).ToList())
			{
				if (g.m_destroyed || !(all || g.activeInHierarchy)) continue;
				foreach (Component c in g.m_components.ToList())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) yield break;
			List<WeakReference<Object>> others;
			lock (Others) others = Others.ToList();
			foreach (WeakReference<Object> w in others)
				if (w.TryGetTarget(out Object o) && type.IsInstanceOfType(o) && !(o is Component) && !(o is GameObject)) yield return o;
		}

		internal static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				bool rooted = name.StartsWith("/");
				foreach (GameObject g in Objects.ToList())
				{
					if (g.m_destroyed || g.name != parts[0] || (rooted && g.transform.parent != null)) continue;
					Transform t = g.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Objects.FirstOrDefault(g => !g.m_destroyed && g.name == name && g.activeInHierarchy);
		}

		// ---- scenes ----
		internal static void QueueScene(string name, AsyncOperation op)
		{
			s_scenes.Add(new KeyValuePair<string, AsyncOperation>(name, op));
		}
		internal static void RunSceneLoads()
		{
			List<KeyValuePair<string, AsyncOperation>> queued = s_scenes.ToList();
			s_scenes.Clear();
			foreach (var p in queued)
			{
				GameObject[] roots;
				if (!Scenes.TryGetValue(p.Key, out roots))
					Debug.LogError("Level '" + p.Key + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				else
				{
					List<GameObject> made = roots.Select(r => Cloner.CloneHierarchy(r, false)).ToList();
					foreach (GameObject g in made) ActivateNew(g);
					StandIn.Player.LoadedScenes.Add(p.Key);
				}
				if (p.Value != null) p.Value.isDone = true;
			}
		}
	}

	// Message methods: found by name on the most derived type first, any access.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int args)
		{
			var key = (type, name, args);
			MethodInfo found;
			if (s_cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == args) { found = m; break; }
					if (n == 0 && args == 1 && found == null) found = m;
				}
			return s_cache[key] = found;
		}

		internal static void Invoke(object target, MethodInfo m, object arg)
		{
			try
			{
				object[] a = m.GetParameters().Length == 0 ? null : new[] { arg };
				object r = m.Invoke(target, a);
				if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb && m.Name != "Start" && mb.gameObject.activeInHierarchy)
					Coroutines.Start(mb, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// Sends to one object (component or ScriptableObject); true when a receiver exists.
		internal static bool Send(Object target, string name, object arg)
		{
			MethodInfo m = Find(target.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? Find(target.GetType(), name, 1) : null);
			if (m == null) return false;
			Invoke(target, m, arg);
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg, SendMessageOptions options)
		{
			if (Object.Dead(go) || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_components.ToList())
			{
				if (c.m_destroyed || !(c is MonoBehaviour)) continue;
				any |= Send(c, name, arg);
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
			return any;
		}
	}

	// Instantiate: clones a hierarchy with its components' serialised fields, re-pointing references inside it.
	internal static class Cloner
	{
		internal static Object Instantiate(Object original)
		{
			if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = original.CloneShallow();
				Serialization.CopyFields(original, copy, o => o, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject clone = CloneHierarchy(srcGo, true);
			Engine.ActivateNew(clone);
			if (original is GameObject) return clone;
			int index = srcGo.m_components.IndexOf((Component)original);
			return clone.m_components[index];
		}

		internal static GameObject CloneHierarchy(GameObject src, bool rename)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneObject(src, map);
			if (rename) root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map.ToList())
				if (p.Key is Component c && !(c is Transform))
					Serialization.CopyFields(c, p.Value, o => { Object m; return o != null && map.TryGetValue(o, out m) ? m : o; }, 0);
			return root;
		}

		static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, false);
			g.SetActiveSilently(src.activeSelf);
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				if (c is Behaviour b) ((Behaviour)n).SetEnabledSilently(b.enabled);
				Engine.RegisterComponent(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cg = CloneObject(child.gameObject, map);
				cg.transform.SetParent(g.transform, false);
			}
			return g;
		}
	}
}

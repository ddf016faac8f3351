// Stand-in for the Unity engine's player loop, scene loading, time, logging and application paths.
// The Engine class is the stand-in's own: the example uses it to do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool loading;

        private static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        private static readonly List<(Object target, float time)> _destroys = new List<(Object, float)>();
        private static readonly List<(MonoBehaviour owner, IEnumerator body, float wakeAt)> _routines = new List<(MonoBehaviour, IEnumerator, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int? _pendingScene;

        /// <summary>Registers the builder of a scene's content under its build index.</summary>
        public static void Register(int buildIndex, Action build) => _scenes[buildIndex] = build;

        /// <summary>A GameObject kept out of the running scene, to be instantiated.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isAsset = true };

        /// <summary>Sets a field, private or not, as a scene file would.</summary>
        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Members);
                if (info == null)
                    continue;
                info.SetValue(target, value is IConvertible && info.FieldType.IsPrimitive ? Convert.ChangeType(value, info.FieldType) : value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Runs frames: FixedUpdate, a physics step, Update, coroutines, destroys, a pending scene load.</summary>
        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                Time.frameCount++;
                // FixedUpdate runs exactly once per frame here, whereas Unity runs it as many
                // times as fixed steps fit in the frame, possibly none.
                Send("FixedUpdate");
                RunStarts();
                Physics2D.Simulate();
                Send("Update");
                RunRoutines();
                var due = _destroys.Where(x => x.time <= Time.time + 1e-4f).ToList();
                _destroys.RemoveAll(due.Contains);
                DestroyNow(due.Select(x => x.target).ToArray());
                if (_pendingScene is int index)
                {
                    _pendingScene = null;
                    Load(index);
                }
            }
        }

        internal static void RequestLoad(int buildIndex)
        {
            if (_scenes.ContainsKey(buildIndex))
                _pendingScene = buildIndex;
            else
                Debug.LogError($"Scene with build index {buildIndex} is not in the build.");
        }

        private static void Load(int buildIndex)
        {
            DestroyNow(objects.Where(x => x.inScene && x.transform.parent == null).ToArray());
            objects.RemoveAll(x => !x.inScene);
            _destroys.Clear();
            loading = true;
            try
            {
                _scenes[buildIndex]();
            }
            finally
            {
                loading = false;
            }
            foreach (var root in objects.Where(x => x.inScene && x.transform.parent == null).ToList())
                Activate(root);
        }

        internal static IEnumerable<T> Live<T>() =>
            objects.Where(x => x.live).SelectMany(x => x.components.OfType<T>()).ToList();

        private static void RunStarts()
        {
            foreach (var behaviour in Live<Behaviour>())
            {
                if (!behaviour.enabled || behaviour.destroyed || !behaviour.gameObject.live || behaviour.started)
                    continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
        }

        private static void Send(string message)
        {
            RunStarts();
            foreach (var behaviour in Live<Behaviour>())
                if (behaviour.enabled && behaviour.started && !behaviour.destroyed && behaviour.gameObject.live)
                    Call(behaviour, message);
        }

        /// <summary>Calls a message on every behaviour of an object, enabled or not, as Unity does.</summary>
        internal static void SendMessage(GameObject target, string message, object argument)
        {
            if (target.live)
                foreach (var behaviour in target.components.OfType<Behaviour>().Where(x => !x.destroyed).ToList())
                    Call(behaviour, message, argument);
        }

        // The scripts' messages are private methods, so they are found by name.
        private static void Call(Component target, string message, params object[] arguments)
        {
            var key = (target.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; type != null && method == null; type = type.BaseType)
                    method = type.GetMethod(message, Members);
                _messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Wake(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Call(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.enabled && !behaviour.onEnabled && component.gameObject.live)
            {
                behaviour.onEnabled = true;
                Call(behaviour, "OnEnable");
            }
        }

        internal static void Sleep(Component component)
        {
            if (component is Behaviour behaviour && behaviour.onEnabled)
            {
                behaviour.onEnabled = false;
                Call(behaviour, "OnDisable");
            }
        }

        internal static void Activate(GameObject target)
        {
            foreach (var component in target.components.ToList())
                if (target.live && !component.destroyed)
                    Wake(component);
            foreach (var child in target.transform.children.ToList())
                if (child.gameObject.live)
                    Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject target)
        {
            foreach (var item in target.Hierarchy().SelectMany(x => x.components).ToList())
                Sleep(item);
        }

        internal static void Destroy(Object target, float delay) => _destroys.Add((target, Time.time + delay));

        // Everything goes null first; then OnDisable and OnDestroy run.
        private static void DestroyNow(Object[] targets)
        {
            var components = new List<Component>();
            foreach (var target in targets.Where(x => x))
            {
                if (target is GameObject root)
                {
                    root.transform.SetParent(null);
                    foreach (var item in root.Hierarchy().ToList())
                    {
                        item.destroyed = true;
                        components.AddRange(item.components);
                        objects.Remove(item);
                    }
                }
                else if (target is Component component)
                {
                    component.gameObject.components.Remove(component);
                    components.Add(component);
                }
            }
            components.ForEach(x => x.destroyed = true);
            foreach (var component in components)
            {
                Sleep(component);
                if (component.awoken)
                    Call(component, "OnDestroy");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = (owner, body, 0f);
            if (Advance(ref routine))
                _routines.Add(routine);
            return new Coroutine();
        }

        private static bool Advance(ref (MonoBehaviour owner, IEnumerator body, float wakeAt) routine)
        {
            if (!routine.body.MoveNext())
                return false;
            routine.wakeAt = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : Time.fixedDeltaTime);
            return true;
        }

        // A coroutine stops with its object's destruction or deactivation.
        private static void RunRoutines()
        {
            for (var i = 0; i < _routines.Count; i++)
            {
                var routine = _routines[i];
                var running = routine.owner && routine.owner.gameObject.live;
                if (running && routine.wakeAt > Time.time + 1e-4f)
                    continue;
                if (running && Advance(ref routine))
                {
                    _routines[i] = routine;
                    continue;
                }
                _routines.RemoveAt(i--);
            }
        }

        internal static T Clone<T>(T original, Vector3? position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = position.HasValue ? rotation : source.transform.rotation;
            foreach (var pair in map.Where(x => x.Key is Component && !(x.Key is Transform)))
                CopyFields(pair.Key, pair.Value, map);
            if (copy.live)
                Activate(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Where(x => !(x is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        // Copies what Unity serializes: public and [SerializeField] fields, with references into the
        // cloned hierarchy pointed at their copies.
        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            // A public field marked [NonSerialized] is copied here too, though Unity skips it when
            // instantiating.
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(Members))
                    if (!field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        field.SetValue(target, Remap(field.GetValue(source), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object reference)
                return map.TryGetValue(reference, out var copy) ? copy : reference;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        internal static int frameCount;

        public static float fixedDeltaTime => 0.02f;

        /// <summary>
        /// Every frame lasts a fixed 0.02 seconds here, unlike Unity, where deltaTime is the
        /// measured length of the last frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;

        /// <summary>
        /// Time here is the frame count times 0.02, so it moves only when Step runs, not with
        /// elapsed real time as in Unity.
        /// </summary>
        public static float time => frameCount * fixedDeltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// The context is ignored here; Unity uses it to highlight the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in");

        /// <summary>Settable here, so that a run or a test chooses its folder; created when read.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(_persistentDataPath).FullName;
            // Settable here; in Unity, persistentDataPath is read-only.
            set => _persistentDataPath = value;
        }
    }
}

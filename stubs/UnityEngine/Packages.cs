// Stand-in for the Unity packages that the game uses: Input System, UnityEvents, scene management,
// uGUI, TextMeshPro and Cinemachine. Only what the scripts call, plus a player join for the example.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
                listener();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray())
                listener(arg0);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame; an index with no registered content logs an error.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Started,
        Performed
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly object _value;

            public CallbackContext(InputActionPhase phase, object value = null)
            {
                this.phase = phase;
                _value = value;
            }

            public InputActionPhase phase { get; }

            public bool started => phase == InputActionPhase.Started;

            public bool performed => phase == InputActionPhase.Performed;

            public TValue ReadValue<TValue>() where TValue : struct => _value is TValue value ? value : default;
        }
    }

    public class PlayerInputManager : MonoBehaviour
    {
        public static PlayerInputManager instance { get; private set; }

        public GameObject playerPrefab;

        public bool joiningEnabled { get; private set; } = true;

        private void OnEnable() => instance = this;

        public void EnableJoining() => joiningEnabled = true;

        public void DisableJoining() => joiningEnabled = false;

        /// <summary>A device joins: the player prefab is instantiated while joining is enabled.</summary>
        public GameObject JoinPlayer() => joiningEnabled ? Instantiate(playerPrefab) : null;
    }
}

namespace UnityEngine.UI
{
    public sealed class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public sealed class TextMeshProUGUI : Behaviour
    {
        public string text;
    }
}

namespace Cinemachine
{
    public sealed class CinemachineTargetGroup : MonoBehaviour
    {
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public readonly List<Target> members = new List<Target>();

        public void AddMember(Transform t, float weight, float radius) =>
            members.Add(new Target { target = t, weight = weight, radius = radius });

        public void RemoveMember(Transform t) => members.RemoveAll(x => x.target == t);
    }
}

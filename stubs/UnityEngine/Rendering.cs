// Stand-in for the Unity engine's rendering, audio and inspector attributes. The renderers only hold
// their values; an AudioSource plays its clip's length in game time and writes a line on each Play.
using System;

namespace UnityEngine
{
    public sealed class Material : Object
    {
        public Color color;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public sealed class Mesh : Object
    {
    }

    public sealed class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        [SerializeField]
        private Material _material;

        private bool _ownMaterial;

        /// <summary>As in Unity, the first read gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial && _material)
                    _material = new Material(_material);
                _ownMaterial = true;
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = true;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class ParticleSystem : Component
    {
    }

    public sealed class AudioClip : Object
    {
        public float length;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;

        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            time = 0;
            Console.WriteLine($"Sound: {clip?.name}");
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        private void Update()
        {
            if (!isPlaying)
                return;
            time += Time.deltaTime;
            if (clip == null || time >= clip.length)
                Stop();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Unity's RangeAttribute keeps min and max as public fields, and its Tooltip and Header
        /// attributes keep their strings, but these stubs store no argument.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }
    }
}

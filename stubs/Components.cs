// Stand-in for the Unity engine: renderers, effects, sound, the camera, coroutines and the application.
// They keep what the scripts set and give back what they read; nothing is drawn or played.
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Quad,
    }

    public class Sprite : Object
    {
        /// <summary>
        /// A plain 1 by 1 sprite, centred on its pivot.
        /// </summary>
        public Bounds bounds = new Bounds(Vector3.zero, new Vector3(1, 1));
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Vector2 size = Vector2.one;
        public bool flipX;

        public Bounds bounds => Bounds.Around(transform, sprite == null ? Vector2.zero : (Vector2)sprite.bounds.size, 0);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Vector3 flip;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public int particleCount { get; private set; }
        public bool isPlaying { get; private set; }

        public EmissionModule emission => new EmissionModule(this);

        public void Emit(int count) => particleCount += count;

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void Clear() => particleCount = 0;

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// The state last played.
        /// </summary>
        public string state { get; private set; }

        public void Play(string stateName) => state = stateName;

        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetBool(string name, bool value) => parameters[name] = value;

        public int GetInteger(string name) => parameters.TryGetValue(name, out var value) ? (int)value : 0;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    /// <summary>
    /// An orthographic camera with a 16:9 view.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public float aspect = 16f / 9;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var at = transform.position;
            return new Vector3(at.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, at.y + (position.y - 0.5f) * 2 * orthographicSize, at.z + position.z);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Coroutine
    {
    }

    public static class Application
    {
        public static void Quit() => Host.QuitRequested = true;
    }
}

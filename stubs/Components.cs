// Stand-in for the Unity engine's components and assets: 2D physics bodies and contacts, the
// animator, sound, sprites, lines, text and the orthographic camera. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public enum RigidbodyInterpolation2D { None, Interpolate }

    /// <summary>
    /// A dynamic, awake body falls with gravity each frame; a kinematic one only moves when told.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1.0f;
        public bool isKinematic;
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyInterpolation2D interpolation;
        internal bool awake = true;

        /// <summary>
        /// A force acts for one physics step of 0.02 seconds on a body of unit mass.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            if (!isKinematic)
            {
                velocity += force * 0.02f;
            }
        }

        public void Sleep() { awake = false; }

        public void WakeUp() { awake = true; }
    }

    public class Collider2D : Component
    {
    }

    /// <summary>
    /// Contacts are not computed: the host fills this in and sends OnCollisionEnter2D.
    /// </summary>
    public class Collision2D
    {
        public GameObject gameObject;
        public Rigidbody2D rigidbody;
        public Vector2 relativeVelocity;

        public Transform transform { get { return gameObject.transform; } }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Placeholder clips hold no curves, so sampling poses nothing.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>
    /// Records the triggers that are set and not reset; it plays no clips.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public List<string> triggers = new List<string>();

        public void SetTrigger(string name) { ResetTrigger(name); triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void Stop() { }
        public void StopPlayback() { }
        public void Update(float deltaTime) { }
        public void Rebind() { }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip lastPlayed;

        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public struct GradientColorKey
    {
        public Color color;
    }

    public struct GradientAlphaKey
    {
        public float alpha;
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[2];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[2];
    }

    public class LineRenderer : Component
    {
        public Gradient colorGradient = new Gradient();
        public Color startColor, endColor;
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5.0f;
        public int pixelWidth = 1000, pixelHeight = 500;

        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        /// <summary>
        /// Orthographic: the ray starts at the screen point on the camera's plane and looks along z.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float unit = 2 * orthographicSize / pixelHeight;
            Vector3 center = transform.position;
            return new Ray(new Vector3(center.x + (position.x - pixelWidth / 2) * unit, center.y + (position.y - pixelHeight / 2) * unit, center.z), Vector3.forward);
        }
    }
}

// Stand-in for the Unity engine: audio, lights, cameras, the Animator, renderers, Canvas, RectTransform, ParticleSystem.
// Not Unity; only the members this game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public enum AudioRolloffMode
    {
        Linear = 1
    }

    public class AudioSource : Behaviour
    {
        internal AudioSource()
        {
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        /// <summary>
        /// Starts at 0, which no member here names; in Unity 0 is Logarithmic, the default mode.
        /// </summary>
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets isPlaying, which then stays true; Unity plays the clip and isPlaying turns
        /// false when it ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public sealed class AudioListener : Behaviour
    {
        internal AudioListener()
        {
        }

        static AudioListener() => Host.resetHooks += () => volume = 1f;

        public static float volume { get; set; } = 1f;
    }

    public enum LightShadows
    {
        None = 0
    }

    public sealed class Light : Behaviour
    {
        internal Light()
        {
        }

        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        internal Camera()
        {
        }

        // The first enabled camera, active in the scene, tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public enum AvatarIKGoal
    {
        LeftHand = 2,
        RightHand = 3
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Vector3[] ikPositions = new Vector3[4];
        readonly Quaternion[] ikRotations = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
        readonly float[] ikPositionWeights = new float[4];
        readonly float[] ikRotationWeights = new float[4];
        internal Vector3 lookAtPosition;
        // weight, bodyWeight, headWeight, eyesWeight, clampWeight
        internal float[] lookAtWeights = new float[5];

        internal Animator()
        {
        }

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        /// <summary>
        /// Any name is stored; in Unity a name the controller lacks as a parameter is not set and
        /// logs a warning.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPositions[(int)goal] = goalPosition;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ikRotations[(int)goal] = goalRotation;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikPositionWeights[(int)goal] = Mathf.Clamp(value, 0f, 1f);
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikRotationWeights[(int)goal] = Mathf.Clamp(value, 0f, 1f);
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPositions[(int)goal];
        public Quaternion GetIKRotation(AvatarIKGoal goal) => ikRotations[(int)goal];
        public float GetIKPositionWeight(AvatarIKGoal goal) => ikPositionWeights[(int)goal];
        public float GetIKRotationWeight(AvatarIKGoal goal) => ikRotationWeights[(int)goal];

        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
            lookAtWeights = new[] { weight, bodyWeight, headWeight, eyesWeight, clampWeight };
        }
    }

    public class Renderer : Component
    {
        internal Renderer()
        {
        }

        public bool enabled { get; set; } = true;

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        // The object's box: its position, sized by its world scale.
        public Bounds bounds
        {
            get
            {
                // Unity bounds the renderer's mesh in world space, rotation included; this box
                // ignores both the mesh and the rotation.
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal MeshRenderer()
        {
        }
    }

    public sealed class Canvas : Behaviour
    {
        internal Canvas()
        {
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        internal ParticleSystem()
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

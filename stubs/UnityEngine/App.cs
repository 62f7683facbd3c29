// Stand-in for the Unity engine: Application, Cursor, Screen, QualitySettings, RenderSettings, Resources, Caching,
// WaitForSeconds and field attributes.
// Not Unity; only the members this game calls.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get; internal set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the host, unlike Unity.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only logs the URL, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }

    // The settings classes below register their reset with the host when first used.
    public static class Cursor
    {
        static Cursor() => Host.resetHooks += () => { lockState = CursorLockMode.None; visible = true; };

        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, not the real window size as in Unity.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = 3;

        static QualitySettings() => Host.resetHooks += () => { level = 3; shadowDistance = 40f; };

        public static string[] names => levelNames;
        public static float shadowDistance { get; set; } = 40f;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Math.Clamp(index, 0, levelNames.Length - 1);
        }
    }

    public enum QualityLevel
    {
        Beautiful = 4
    }

    public static class RenderSettings
    {
        static RenderSettings() => Host.resetHooks += () => { ambientIntensity = 1f; reflectionIntensity = 1f; };

        public static float ambientIntensity { get; set; } = 1f;
        public static float reflectionIntensity { get; set; } = 1f;
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Returns true without deleting anything, unlike Unity, which clears its cached asset
        /// bundles.
        /// </summary>
        public static bool CleanCache() => true;
    }

    public sealed class WaitForSeconds
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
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
}

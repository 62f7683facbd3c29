// Stand-in for the Unity engine: the host's side, not Unity's API: what the example and the tests use to drive
// the game (scenes, prefabs, stepping frames, input, clicks, settings, log, reset).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingLoad;
        static bool loading;

        public static float frameTime = 1f / 60f;

        internal static bool inFrame;
        internal static Action sceneLoaded;
        internal static Action resetHooks;

        public static void Register(string name, Action build) => scenes[name] = build;

        // Builds the scene in place of the non-persistent objects, then runs Awake; inside a frame, at its end.
        public static void LoadScene(string name)
        {
            if (inFrame || loading)
            {
                pendingLoad = name;
                return;
            }
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("LoadScene: the host has no scene named '" + name + "'.");
                return;
            }
            loading = true;
            try
            {
                foreach (GameObject g in Engine.objects.ToArray())
                {
                    if (!g.destroyed && g.transform.parent == null && !g.persistent && !g.template)
                    {
                        Object.DestroyNow(g);
                    }
                }
                Application.loadedLevelName = name;
                Engine.building = true;
                try
                {
                    build();
                }
                finally
                {
                    Engine.building = false;
                }
                Engine.AwakeScene();
                sceneLoaded?.Invoke();
            }
            finally
            {
                loading = false;
            }
            RunPendingLoad();
        }

        internal static void RunPendingLoad()
        {
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                LoadScene(name);
            }
        }

        // A template root: it and its children stay out of the scene until cloned by Instantiate.
        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name);
            g.template = true;
            return g;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step();
            }
        }

        public static void Run(float seconds) => Step((int)Math.Ceiling(seconds / frameTime - 1e-4));

        public static void Press(KeyCode key) => Input.Press(key);
        public static void Release(KeyCode key) => Input.Release(key);

        public static void Tap(KeyCode key)
        {
            Input.Press(key);
            Step();
            Input.Release(key);
        }

        public static void PressButton(string name) => Input.PressButton(name);
        public static void ReleaseButton(string name) => Input.ReleaseButton(name);

        public static void TapButton(string name)
        {
            Input.PressButton(name);
            Step();
            Input.ReleaseButton(name);
        }

        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
        public static void PressMouse(int button) => Input.PressMouse(button);
        public static void ReleaseMouse(int button) => Input.ReleaseMouse(button);

        // Clicks an active, enabled Button; false when there is none.
        public static bool Click(Button button)
        {
            if (button == null || !button.isActiveAndEnabled)
            {
                return false;
            }
            HostEvent(() => button.onClick.Invoke());
            return true;
        }

        public static bool Click(string objectName)
        {
            GameObject g = GameObject.Find(objectName);
            return Click(g != null ? g.GetComponent<Button>() : null);
        }

        public static void ClickGui(string label)
        {
            GUI.pendingClick = label;
            try
            {
                Step();
            }
            finally
            {
                GUI.pendingClick = null;
            }
        }

        // Drags the IMGUI slider drawn in the next frame to the value.
        public static void DragGui(float value)
        {
            GUI.pendingDrag = value;
            try
            {
                Step();
            }
            finally
            {
                GUI.pendingDrag = null;
            }
        }

        public static void Type(InputField field, string text) => HostEvent(() => field.HostType(text));

        // UI events run like a part of a frame: scene loads they request happen when they return.
        static void HostEvent(Action action)
        {
            inFrame = true;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
            }
            finally
            {
                inFrame = false;
            }
            RunPendingLoad();
        }

        public static void SetPrefsFile(string path) => PlayerPrefs.SetFile(path);
        public static void SetDataPath(string path) => Application.dataPath = path;

        public static IReadOnlyList<string> Log => Engine.LogLines();
        public static IReadOnlyList<string> GuiLabels => GUI.drawn.ToArray();

        public static void Reset()
        {
            Engine.Reset();
            Physics.Reset();
            pendingLoad = null;
            loading = false;
            inFrame = false;
            frameTime = 1f / 60f;
            Application.loadedLevelName = "";
            Input.Reset();
            GUI.Reset();
            resetHooks?.Invoke();
        }
    }
}

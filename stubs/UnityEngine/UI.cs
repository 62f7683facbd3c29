// Stand-in for the Unity engine: uGUI components (Button, Text, InputField, Slider, Toggle, Dropdown) and UnityEvent.
// Not Unity; only the members this game calls.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        internal UnityEvent()
        {
        }

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        internal void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        internal UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        internal void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        internal Button()
        {
        }

        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Text : MonoBehaviour
    {
        internal Text()
        {
        }

        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class InputField : MonoBehaviour
    {
        internal InputField()
        {
        }

        /// <summary>
        /// The setter is private, so only HostType changes the text here; Unity's text setter is
        /// public and also raises onValueChanged.
        /// </summary>
        public string text { get; private set; } = "";
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }
        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        /// <summary>
        /// Focus is set at once here; Unity's ActivateInputField only marks the field to be
        /// activated on its next update, so isFocused stays false until then.
        /// </summary>
        public void ActivateInputField() => isFocused = true;

        // Host side: the user types the whole text and ends the edit.
        internal void HostType(string value)
        {
            if (characterLimit > 0 && value.Length > characterLimit)
            {
                value = value.Substring(0, characterLimit);
            }
            if (value != text)
            {
                text = value;
                onValueChanged.Invoke(text);
            }
            onEndEdit.Invoke(text);
        }
    }

    public class Slider : MonoBehaviour
    {
        float m_Value;
        float m_MinValue;
        float m_MaxValue = 1f;

        internal Slider()
        {
        }

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float minValue
        {
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            set { m_MaxValue = value; Set(m_Value); }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (v != m_Value)
            {
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : MonoBehaviour
    {
        bool m_IsOn;

        internal Toggle()
        {
        }

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value != m_IsOn)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        int m_Value;

        internal Dropdown()
        {
        }

        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        public int value
        {
            get { return m_Value; }
            // Unity clamps a new value to the range of its option list; this stub has no options
            // and keeps any value it is given.
            set
            {
                if (value != m_Value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // MainMenu has `using UnityEngine.SceneManagement;` and uses nothing in it; a namespace exists only with a type.
    internal static class SceneNamespace
    {
    }
}

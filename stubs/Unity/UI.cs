// Stand-in for Unity's UI, events and TextMeshPro (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, TMPro): not Unity, only the members that src/ calls and the few the start
// needs (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToList()) call();
        }

        internal override UnityEventBase Copy() => new UnityEvent { calls = new List<UnityAction>(calls) };
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToList()) call(arg0);
        }

        internal override UnityEventBase Copy() => new UnityEvent<T0> { calls = new List<UnityAction<T0>>(calls) };
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int clickCount;
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Image : Graphic { }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value { get => current; set => Set(value, true); }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool notify)
        {
            // The range is fixed at 0 to 1 in this stub, which has no minValue or maxValue;
            // Unity's Slider clamps to those, which start at 0 and 1.
            input = Math.Clamp(input, 0, 1);
            if (current == input) return;
            current = input;
            if (notify) onValueChanged.Invoke(current);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36;
        public bool useMaxVisibleDescender;
    }

    public class TMP_InputField : UnityEngine.Behaviour
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public string text = "";
        public LineType lineType;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        /// <summary>
        /// Focus is the host's: the user types into a field with the start's "type" command.
        /// </summary>
        public void Select() { }
    }

    public class TMP_Dropdown : UnityEngine.Behaviour
    {
        internal List<string> options = new List<string>();
        int current;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => current;
            set
            {
                value = Math.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(current);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<string> names) => options.AddRange(names);
    }
}

// Stand-in for Unity's UnityEngine.UI controls: they keep their state and raise their events when
// it changes (Toggle.isOn, InputField.text, Dropdown.value, ScrollRect position) or when the host
// acts on them (Button.onClick through UICommands.Click).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool _isOn;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        [field: SerializeField] public ToggleGroup group { get; set; }

        /// <summary>
        /// Setting a new value raises onValueChanged. In a group, turning one on first turns the
        /// others off, and the one that is on can't be turned off unless the group allows it.
        /// </summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value || !value && group != null && !group.allowSwitchOff) return;
                _isOn = value;
                if (value && group != null)
                    foreach (var t in group.gameObject.GetComponentsInChildren<Toggle>(true))
                        if (t != this && t.group == group && t._isOn) { t._isOn = false; t.onValueChanged.Invoke(false); }
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>The toggles under this object whose group it is: at most one of them is on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [field: SerializeField] public bool allowSwitchOff { get; set; }
    }

    public class InputField : Selectable
    {
        [SerializeField] string _text = "";

        /// <summary>Unity 5's name for the event raised when the text changes.</summary>
        public UnityEvent<string> onValueChange { get; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        /// <summary>Setting a new value raises onValueChange.</summary>
        public string text
        {
            get => _text;
            set
            {
                value ??= "";
                if (_text == value) return;
                _text = value;
                onValueChange.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [SerializeField] int _value;

        [field: SerializeField] public Text captionText { get; set; }
        [field: SerializeField] public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        /// <summary>Setting a new value shows that option's text in captionText and raises onValueChanged.</summary>
        public int value
        {
            get => _value;
            set
            {
                value = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (_value == value) return;
                _value = value;
                if (captionText != null && value < options.Count) captionText.text = options[value].text;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Closes the option list; there is none to show here.</summary>
        public void Hide() { }
    }

    public class Slider : Selectable
    {
        [SerializeField] float _value;

        public float value { get => _value; set => _value = Mathf.Clamp01(value); }
    }

    public class Scrollbar : Selectable { }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] float _verticalNormalizedPosition = 1f;

        [field: SerializeField] public RectTransform content { get; set; }
        public UnityEvent<Vector2> onValueChanged { get; } = new UnityEvent<Vector2>();

        /// <summary>1 is the top, 0 the bottom; setting a new value raises onValueChanged.</summary>
        public float verticalNormalizedPosition
        {
            get => _verticalNormalizedPosition;
            set
            {
                if (_verticalNormalizedPosition == value) return;
                _verticalNormalizedPosition = value;
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }
    }
}

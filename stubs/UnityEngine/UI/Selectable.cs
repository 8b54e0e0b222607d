// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, ToggleGroup, Slider, InputField, ScrollRect): real state and events, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;
        private Image m_Image;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image
        {
            get
            {
                if (m_Image == null)
                {
                    m_Image = GetComponent<Image>();
                }
                return m_Image;
            }
            set { m_Image = value; }
        }

        // A CanvasGroup up the chain with interactable off blocks the control, up to one that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Unity's Selectable ignores presses other than the left button and skips selection
            // when there is no current EventSystem. This stub selects on any button and needs
            // EventSystem.current to be set.
            if (IsInteractable())
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;
        [SerializeField, HideInInspector] private ToggleGroup m_Group; // kept in a copy, never guessed: most toggles have no group
        private ToggleGroup m_Registered;

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (IsActive())
                {
                    SetToggleGroup(value);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null);
            base.OnDisable();
        }

        // Registration follows Unity: only an enabled toggle belongs to its group; m_Group is kept while disabled.
        private void SetToggleGroup(ToggleGroup newGroup)
        {
            if (m_Registered != null)
            {
                m_Registered.UnregisterToggle(this);
            }
            m_Registered = newGroup;
            if (newGroup != null)
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn && IsActive())
                {
                    newGroup.NotifyToggleOn(this, true);
                }
            }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            // Unity's Toggle also shows or hides its checkmark graphic at this point. This stub
            // keeps only the value.
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        // As Unity: with switching off disallowed, the first registered toggle is turned on when none is.
        protected override void Start()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
            }
            base.Start();
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // Unity throws an ArgumentException when the toggle is not part of this group. This
            // stub turns the others off without checking.
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.Set(false, sendCallback);
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        private readonly SliderEvent m_OnValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        private void Set(float input)
        {
            // Unity's Slider uses Mathf.Clamp, which does not throw, and may round to whole
            // numbers. System.Math.Clamp throws an ArgumentException when the minimum is above the
            // maximum. No fill or handle is moved.
            float v = Math.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private bool m_ReadOnly;
        private Graphic m_Placeholder;
        private Text m_TextComponent;
        private readonly SubmitEvent m_OnEndEdit = new SubmitEvent();
        private readonly OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        public bool readOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        // The prefab's "Placeholder" and "Text" children, made on first use as the prefab would have held them.
        public Graphic placeholder
        {
            get
            {
                // Unity returns the assigned graphic, or null when none is assigned. This stub
                // looks up a child named Placeholder and throws when there is no such child.
                if (m_Placeholder == null)
                {
                    m_Placeholder = transform.Find("Placeholder").GetComponent<Text>();
                }
                return m_Placeholder;
            }
            set { m_Placeholder = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>
        /// Unity starts editing here and opens the on-screen keyboard. In this stub nothing
        /// happens, and text arrives only through the text property.
        /// </summary>
        public void ActivateInputField()
        {
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            ActivateInputField();
        }

        // The shown label follows the text; the placeholder shows only while the text is empty.
        private void UpdateLabel()
        {
            if (m_TextComponent == null)
            {
                m_TextComponent = transform.Find("Text").GetComponent<Text>();
            }
            m_TextComponent.text = m_Text;
            placeholder.enabled = m_Text.Length == 0;
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private float m_HorizontalNormalizedPosition;
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { m_HorizontalNormalizedPosition = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }

        /// <summary>
        /// Unlike Unity's ScrollRect, the normalized positions are only stored and drags do
        /// nothing, so no content is moved.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}

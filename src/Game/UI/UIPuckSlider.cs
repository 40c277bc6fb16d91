/*
 * Base for notched sliders whose puck snaps to integer settings from 0 to Range - 1. Subclasses
 * supply the puck position for a setting and the setting under the mouse. The base wires puck
 * drags, track clicks and arrow clicks to those overrides and clamps each new setting. It raises
 * OnChanged only on a real change, repositions the puck, and plays increment or decrement audio by
 * comparing the old and new settings. While the track is hovered, each frame shows the tooltip
 * string for the notch under the mouse.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;
    using UnityEngine.Serialization;

    public abstract class UIPuckSlider : OnyxBehavior
    {
        public UISprite Puck;
        public UISprite Track;
        public Collider DownArrow;
        public Collider UpArrow;
        public GUIDatabaseString[] SpotTooltipStrings;
        public SliderAudioEventListGameDataReference AudioEventList;

        public delegate void OnSettingChanged(UIPuckSlider sender, int newSetting);
        /// <summary>
        /// A public delegate field rather than an event, so outside code can also invoke or replace
        /// it.
        /// </summary>
        public OnSettingChanged OnChanged;

        protected abstract int GetSettingByMousePosition();
        protected abstract Vector2 GetPuckPosition(int setting);

        private bool m_trackHovered = false;
        private int m_setting = 1;

        /// <summary>
        /// Values serialized under the name Range still load into this field.
        /// </summary>
        [SerializeField, Tooltip("The number of \"notches\" on this slider."), FormerlySerializedAs("Range")]
        private int m_range = 1;

        public virtual int Setting
        {
            get
            {
                return this.m_setting;
            }
            set
            {
                this.SetSetting(value);
            }
        }

        protected void SetSetting(int value)
        {
            // Clamps to 0 through Range - 1; with Range 5, a value of 7 becomes 4 and -1 becomes
            // 0.
            value = Mathf.Clamp(value, 0, this.Range - 1);
            if (value != this.m_setting)
            {
                this.m_setting = value;
                if (this.OnChanged != null)
                {
                    this.OnChanged(this, this.m_setting);
                }
            }
            // Runs even when the value is unchanged, so reassigning the current setting still
            // re-places the puck.
            this.SetPuckPosition(this.Setting);
        }

        public float SettingRatio
        {
            get
            {
                // Dividing by Range - 1f keeps this a float division; setting 2 of 5 notches gives
                // 0.5.
                return Setting / (this.Range - 1f);
            }
        }

        public virtual int Range
        {
            get
            {
                return this.m_range;
            }
            set
            {
                // Any value below 2 is raised to 2.
                this.m_range = Mathf.Max(value, 2);
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            // Enables every UIIsButton under the slider to match this component, and OnyxDisable
            // disables them.
            foreach (var isButton in GetComponentsInChildren<UIIsButton>())
            {
                isButton.SetEnabled(true);
            }
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            foreach (var isButton in GetComponentsInChildren<UIIsButton>())
            {
                isButton.SetEnabled(false);
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            if (this.Puck)
            {
                UIEventListener.Get(this.Puck).onDrag += new Action<GameObject, Vector2>(this.OnDrag);
                UIEventListener.Get(this.Puck).onHover += new Action<GameObject, bool>(this.OnPuckHovered);
            }
            if (this.Track)
            {
                UIEventListener.Get(this.Track).onClick += new Action<GameObject>(this.OnClickTrack);
                UIEventListener.Get(this.Track).onHover += new Action<GameObject, bool>(this.OnHoverTrack);
            }
            if (this.DownArrow)
            {
                UIEventListener.Get(this.DownArrow).onClick += new Action<GameObject>(this.OnDown);
            }
            if (this.UpArrow)
            {
                UIEventListener.Get(this.UpArrow).onClick += new Action<GameObject>(this.OnUp);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Notches beyond the end of the string array show no tooltip.
            if (this.m_trackHovered && this.SpotTooltipStrings != null && this.SpotTooltipStrings.Length > 0)
            {
                int setting = this.GetSettingByMousePosition();
                if (setting < this.SpotTooltipStrings.Length)
                {
                    UIOptionsTooltip.Show(this.SpotTooltipStrings[setting].GetText());
                }
            }
        }

        private void OnDrag(GameObject go, Vector2 delta)
        {
            if (this.enabled)
            {
                int oldsetting = this.Setting;
                this.MovePuckByMouse();
                // The old setting is captured before the move so PlayAudio can tell the direction;
                // true selects the drag sound variants.
                this.PlayAudio(oldsetting, true);
            }
        }

        private void OnClickTrack(GameObject go)
        {
            if (!(this.enabled))
            {
                return;
            }
            int oldsetting = this.Setting;
            this.MovePuckByMouse();
            this.PlayAudio(oldsetting, false);
        }

        private void OnHoverTrack(GameObject go, bool over)
        {
            this.m_trackHovered = over;
        }

        private void OnPuckHovered(GameObject go, bool over)
        {
            if (!over)
            {
                return;
            }
            int setting = this.Setting;
            if (setting < SpotTooltipStrings.Length)
            {
                UIOptionsTooltip.Show(this.SpotTooltipStrings[setting].GetText());
            }
        }

        private void OnDown(GameObject sender)
        {
            if (!(this.enabled))
            {
                return;
            }
            int oldsetting = this.Setting;
            // At an end the clamp keeps the value, so no change event fires and PlayAudio plays
            // nothing.
            this.Setting -= 1;
            this.PlayAudio(oldsetting, false);
        }

        private void OnUp(GameObject sender)
        {
            if (!(this.enabled))
            {
                return;
            }
            int oldsetting = this.Setting;
            this.Setting += 1;
            this.PlayAudio(oldsetting, false);
        }

        private void MovePuckByMouse()
        {
            this.Setting = this.GetSettingByMousePosition();
        }

        protected virtual void SetPuckPosition(int setting)
        {
            Vector3 v = this.GetPuckPosition(setting);
            // Keeps the puck's current depth; only x and y come from the subclass.
            v.z = this.Puck.transform.localPosition.z;
            this.Puck.transform.localPosition = v;
        }

        private void PlayAudio(int oldsetting, bool isDragging)
        {
            // Plays nothing when the setting is unchanged, such as a click on the current notch.
            if (oldsetting < this.Setting)
            {
                if (!isDragging)
                {
                    UIAudioManager.Instance.Play(gameObject, AudioEventList, SliderEventType.Increment);
                }
                else
                {
                    UIAudioManager.Instance.Play(gameObject, AudioEventList, SliderEventType.IncrementDrag);
                }
            }
            else if (oldsetting > this.Setting)
            {
                if (!isDragging)
                {
                    UIAudioManager.Instance.Play(gameObject, AudioEventList, SliderEventType.Decrement);
                }
                else
                {
                    UIAudioManager.Instance.Play(gameObject, AudioEventList, SliderEventType.DecrementDrag);
                }
            }
        }
    }
}

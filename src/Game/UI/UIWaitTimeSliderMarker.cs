/*
 * Places one key-time-of-day marker along the wait-time slider and gives it a tooltip naming that
 * key time. Reposition maps the marker's hour, counted forward from an origin hour, onto a
 * horizontal span, and hides the marker when it falls beyond the shown hour range.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIWaitTimeSliderMarker : OnyxBehavior
    {
        [SerializeField]
        private KeyTimeOfDay m_time;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            var tooltip = GetComponentInChildren<UIActionBarTooltipTrigger>();
            if (tooltip)
            {
                tooltip.SetText(StringTableType.Gui, WorldTimeSettings.GetNameIdOfKeyTime(m_time));
            }
        }

        public void Reposition(float minX, float maxX, float hourRange, float originHour)
        {
            var markerHour = WorldTimeSettings.GetHourOfKeyTime(m_time);

            // Hours forward from originHour, wrapped modulo 27 so a marker earlier than the origin
            // lands later in the cycle; e.g. markerHour 2, originHour 20 gives (27+2-20)%27 = 9.
            var visualTime = (27 + markerHour - originHour) % 27.0f;

            if (visualTime <= hourRange)
            {
                // Linear placement that keeps y and z: with visualTime 9 and hourRange 12 the
                // marker sits three quarters of the way from minX to maxX.
                transform.localPosition = new Vector3(
                    minX + (maxX - minX) * (visualTime / hourRange),
                    transform.localPosition.y,
                    transform.localPosition.z);

                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}

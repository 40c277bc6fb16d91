/*
 * A single scene instance stacks ship resource notifications as clones under a UIGrid parent.
 * Static PostNotification overloads build the text and hand it to the instance, doing nothing if
 * there is none. Each new notification goes first, and the parent jumps up one cell height.
 * OnyxUpdate then slides the parent back and deactivates clones whose notifications are dead.
 */
using System;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIShipResourceNotificationManager : UIPopulator
    {
        public static UIShipResourceNotificationManager Instance { get; private set; }

        [Tooltip("How long each notification will stay up, in seconds.")]
        public float NotificationLifetime = 6.0f;
        public float TweenOnDuration = 0.5f;

        /// <summary>
        /// Starts at 1, so no slide runs until something is posted.
        /// </summary>
        float m_tweenOnProgress = 1.0f;
        Vector3 m_tweenOnStart;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            Instance = this;
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            // Cleared only if it still points here, so a newer instance is kept.
            if (Instance == this)
                Instance = null;
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            foreach (var g in m_clones)
            {
                if (g.activeSelf && g.GetComponent<UIShipResourceNotification>().IsDead)
                    g.SetActive(false);
            }

            m_tweenOnProgress += Time.unscaledDeltaTime / TweenOnDuration;
            // Each frame lerps from the current position, and Mathf.Lerp clamps the growing
            // factor. After TweenOnDuration seconds the parent sits at x 0, y 0 with its z kept.
            // For example, a duration of 0.5 and a 0.1 s frame add 0.2 to the progress.
            ParentObject.transform.localPosition = Vector3.Lerp(ParentObject.transform.localPosition, new Vector3(0.0f, 0.0f, ParentObject.transform.localPosition.z), m_tweenOnProgress);
        }

        public static void PostNotification(ItemGameData item, OnyxInt countAdjustment)
        {
            PostNotification(item.GetSpriteIcon(), item.GetName(), countAdjustment);
        }

        public static void PostNotification(SpriteKey sprite, string label, OnyxInt countAdjustment)
        {
            PostNotification(sprite, label, countAdjustment, String.Empty);
        }

        public static void PostNotification(SpriteKey sprite, string label, OnyxInt countAdjustment, string reason)
        {
            // A zero change posts nothing. Otherwise the text is NumberBonus's number, a space and
            // the label, plus a string-table line formatted with the reason when one is given.
            if (countAdjustment != 0)
            {
                string text = TextUtils.NumberBonus(countAdjustment) + " " + label;

                if (!String.IsNullOrEmpty(reason))
                    text += GuiStringTable.Format(1731, reason);

                PostNotification(sprite, text);
            }
        }

        public static void PostNotification(SpriteKey sprite, string label)
        {
            if (Instance)
                Instance.PostNotificationHelper(sprite, label);
        }

        void PostNotificationHelper(SpriteKey sprite, string label)
        {
            var notifCompo = ActivateClone().GetComponent<UIShipResourceNotification>();
            notifCompo.transform.SetAsFirstSibling();
            notifCompo.Show(sprite, label);

            m_tweenOnStart = ParentObject.transform.localPosition;
            m_tweenOnStart.y += ParentObject.GetComponent<UIGrid>().cellHeight;
            ParentObject.transform.localPosition = m_tweenOnStart;
            m_tweenOnProgress = 0.0f;
        }
    }
}

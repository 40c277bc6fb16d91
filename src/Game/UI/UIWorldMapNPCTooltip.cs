/*
 * Shows a tooltip for one world-map NPC ship, filled from that target's own text getters. One live
 * instance is kept in the static Instance. GlobalShow shows it, then Set points the world anchor
 * at the target and reloads. Reload also runs on every party selection change: it hides the
 * tooltip when there is no target, and otherwise refills the flag sprite and four labels.
 */
using System.IO;

namespace Game.UI
{
    public class UIWorldMapNPCTooltip : UIBaseTooltip
    {
        public static UIWorldMapNPCTooltip Instance { get; private set; }

        public UISprite FactionSprite;
        public TMPro.TextMeshPro CaptainLabel;
        public TMPro.TextMeshPro DifficultyLabel;
        public TMPro.TextMeshPro FactionLabel;
        public TMPro.TextMeshPro ShipLabel;
        public UnityEngine.Color FriendlyColor = UnityEngine.Color.green;
        public UnityEngine.Color NeutralColor = UnityEngine.Color.white;
        public UnityEngine.Color HostileColor = UnityEngine.Color.red;

        private UIAnchorToWorld m_worldAnchor;
        private WorldMapNPC m_Target;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            Instance = this;
            m_worldAnchor = GetComponent<UIAnchorToWorld>();

            PartyManager.OnAnySelectionChanged.Subscribe(OnSelectionChanged);
        }

        protected override void OnyxDestroy()
        {
            // Clears the static only if it still points here, so a newer instance is not dropped.
            if (Instance == this)
                Instance = null;

            Onyx.OnyxEventUtility.UnsubscribeSafe(PartyManager.OnAnySelectionChanged, OnSelectionChanged);

            base.OnyxDestroy();
        }

        private void OnSelectionChanged()
        {
            Reload();
        }

        public void Set(WorldMapNPC npc)
        {
            m_Target = npc;
            m_worldAnchor.Anchor = m_Target.gameObject;

            Reload();
        }

        private void Reload()
        {
            // Unity's bool test fails both for a target never set and for one whose object was
            // destroyed.
            if (!m_Target)
            { Hide(); return; }

            PopulateIcon();
            PopulateLabels();
        }

        public static void GlobalShow(WorldMapNPC target)
        {
            if (Instance != null)
            {
                // Show runs before Set, so if the target is missing, the Hide in Reload has the
                // last word.
                Instance.Show();

                Instance.Set(target);
            }
        }

        private void PopulateIcon()
        {
            var iconPath = m_Target.GetFlagIconSmall();
            FactionSprite.gameObject.SetActive(!string.IsNullOrEmpty(iconPath));
            // Keeps only the file name, e.g. "Icons/flag_a.png" becomes "flag_a"; an empty path
            // hides the sprite.
            FactionSprite.spriteName = Path.GetFileNameWithoutExtension(iconPath);
        }

        private void PopulateLabels()
        {
            CaptainLabel.text = m_Target.GetName();
            DifficultyLabel.text = m_Target.GetDifficultyText();
            FactionLabel.text = m_Target.GetFactionText();
            ShipLabel.text = m_Target.GetShipText();

            // A label whose text is null or empty is hidden rather than shown blank.
            CaptainLabel.gameObject.SetActive(!string.IsNullOrEmpty(CaptainLabel.text));
            DifficultyLabel.gameObject.SetActive(!string.IsNullOrEmpty(DifficultyLabel.text));
            FactionLabel.gameObject.SetActive(!string.IsNullOrEmpty(FactionLabel.text));
            ShipLabel.gameObject.SetActive(!string.IsNullOrEmpty(ShipLabel.text));
        }
    }
}

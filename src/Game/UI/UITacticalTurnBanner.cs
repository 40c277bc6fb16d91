/*
 * Shows a banner when a tactical turn event starts and hides it for any other event or a null one.
 * For an actor with a faction, the heading is chosen by party membership first, then by hostility.
 * The second line formats the actor's name, or a fixed text when the event is obscured, with the
 * initiative delay shown without decimals.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UITacticalTurnBanner : OnyxBehavior
    {
        [SerializeField]
        private TMP_Text m_turnLabel = null;

        [SerializeField]
        private TMP_Text m_initiativeLabel = null;

        [SerializeField]
        private GameObject bannerGO = null;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            TacticalModeManager.OnEventStart.Subscribe(OnEventStart);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            TacticalModeManager.OnEventStart.UnsubscribeSafe(OnEventStart);
        }

        private void OnEventStart(Game.TacticalMode.TacticalEvent evnt)
        {
            if (evnt != null && evnt is Game.TacticalMode.TacticalTurnEvent)
            {
                bannerGO.SetActive(true);

                // Without an actor or faction, both labels keep their previous text and only the
                // heading color is reset to friendly.
                Color color = InGameHUD.Instance.FriendlyColor;
                if (evnt.Actor != null && evnt.Actor.Faction)
                {
                    // Party membership is checked before hostility, so a party member never gets
                    // the foe heading or color.
                    if (evnt.Actor.PartyMember != null)
                    {
                        m_turnLabel.text = GuiStringTable.GetText(5245);
                    } else if (evnt.Actor.Faction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
                    {
                        m_turnLabel.text = GuiStringTable.GetText(5244);
                        color = InGameHUD.Instance.FoeColor;
                    } else
                    {
                        m_turnLabel.text = GuiStringTable.GetText(5246);
                    }
                    
                    string actorName = evnt.IsObscured ? GuiStringTable.GetText(301) : CharacterStatsUtility.Name(evnt.Actor.gameObject);
                    m_initiativeLabel.text = GuiStringTable.Format(5243, actorName, FloatUtils.ToStringObfuscate(evnt.InitiativeDelay, "F0"));
                }
                m_turnLabel.color = color;
            } else
            {
                bannerGO.SetActive(false);
            }
        }
    }
}

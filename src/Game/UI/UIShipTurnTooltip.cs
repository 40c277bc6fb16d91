/*
 * Tooltip that titles a ship duel turn. The instance registers itself as a static singleton on
 * awake, and GlobalShow sets its selected turn key, which rewrites the title, then shows it beside
 * the given widget.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIShipTurnTooltip : UIBaseTooltip, ISelectAnObjectMutable<ShipDuelTurnKey>
	{
		[SerializeField] private TMP_Text m_title;

		/// <summary>
		/// Set by the most recent awake and cleared on destroy only if it still points to this
		/// object.
		/// </summary>
		public static UIShipTurnTooltip Instance { get; private set; }

        #region ISelectAnObjectMutable implementation

		public ShipDuelTurnKey SelectedObject
		{
            get
            {
				return this.m_selectedObject;
			}

            set
            {
                if (value != this.m_selectedObject)
                {
					this.m_selectedObject = value;
					this.OnSelectedObjectChanged.Trigger();

                    // Turn is zero-based, so turn 0 is titled 1; player turns and all other
                    // participants use different string-table entries.
                    if (this.m_selectedObject.Participant == ShipDuelParticipant.Player)
                    {
                        this.m_title.text = GuiStringTable.Format(4044, IntUtils.ToStringObfuscate(m_selectedObject.Turn + 1));
                    }
                    else
                    {
						this.m_title.text = GuiStringTable.Format(4045, IntUtils.ToStringObfuscate(m_selectedObject.Turn + 1));
					}
				}
			}
		}

        private ShipDuelTurnKey m_selectedObject;
		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public OnyxEvent OnSelectedObjectChanged
		{
            get
            {
				return this.m_onSelectedObjectChanged;
			}
		}

        #endregion

        protected override void OnyxAwake()
        {
			base.OnyxAwake();
			UIShipTurnTooltip.Instance = this;
		}

		protected override void OnyxDestroy()
		{
            // A newer instance may have replaced this one, and clearing it would drop that newer
            // tooltip.
            if (UIShipTurnTooltip.Instance == this)
            {
				UIShipTurnTooltip.Instance = null;
			}

			base.OnyxDestroy();
		}

		public static void GlobalShow(IUIWidget widget, ShipDuelTurnKey turnKey)
		{
            // Does nothing when no tooltip instance exists.
            if (UIShipTurnTooltip.Instance)
            {
				UIShipTurnTooltip.Instance.SelectedObject = turnKey;
				UIShipTurnTooltip.Instance.Show(widget);
            }
		}
	}
}

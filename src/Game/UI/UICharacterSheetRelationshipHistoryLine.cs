/*
 * Renders one relationship history row, either a bold area header or an event with an icon and a
 * hover tooltip quoting the dialogue. Init picks the event sprite from the event's axis and from
 * how its Value compares with two thresholds. Init keeps the node only for event rows, so
 * OnColliderTooltip, hooked to the collider in OnyxAwake, shows nothing for headers.
 */
using Game.GameData;
using Onyx;
namespace Game.UI
{
    public class UICharacterSheetRelationshipHistoryLine : OnyxBehavior
	{
		[UnityEngine.SerializeField]
		private TMPro.TextMeshPro m_descriptionLabel;
		[UnityEngine.SerializeField]
		private UISprite m_icon;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_collider;

		/// <summary>
		/// Null for header rows; the tooltip handler checks this to decide whether to show
		/// anything.
		/// </summary>
		private RelationshipHistoryNode m_historyNode;

		private const string NegativeRep1 = "repIndicator_negativeInline1";
		private const string NegativeRep2 = "repIndicator_negativeInline2";
		private const string NegativeRep3 = "repIndicator_negativeInline3";

		private const string PositiveRep1 = "repIndicator_positiveInline1";
		private const string PositiveRep2 = "repIndicator_positiveInline2";
		private const string PositiveRep3 = "repIndicator_positiveInline3";

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Without a collider or listener the row still renders but never shows a tooltip.
			if (m_collider)
			{
				UIEventListener l = UIEventListener.Get(m_collider);
				if (l != null)
				{
					l.onTooltip += OnColliderTooltip;
				}
			}
		}

		public void Init(RelationshipHistoryNode historyNode, bool isHeader)
		{
			string renderedString = string.Empty;

			if (isHeader)
			{
				renderedString = "<b>" + historyNode.Map.GetDisplayName() + "</b>";
				m_icon.gameObject.SetActive(false);
				// Cleared so that a row earlier set up as an event stops showing that event's
				// tooltip.
				m_historyNode = null;
			}
			else
			{
				m_historyNode = historyNode;
				renderedString = historyNode.Text;
				m_icon.gameObject.SetActive(true);

				// Any axis other than Friendship uses the negative sprites. The sprite size is set
				// by the first threshold that Value does not exceed: with thresholds 2 and 5, a
				// value of 4 gets size 2 and a value of 6 gets size 3.
				if (historyNode.Axis == Game.GameData.Axis.Positive)
				{
					if (historyNode.Value <= CompanionManager.GameData.MinorRelationshipIconThreshold)
					{
						m_icon.spriteName = PositiveRep1;
					}
					else if (historyNode.Value <= CompanionManager.GameData.MajorRelationshipIconThreshold)
					{
						m_icon.spriteName = PositiveRep2;
					}
					else
					{
						m_icon.spriteName = PositiveRep3;
					}
				}
				else
				{
					if (historyNode.Value <= CompanionManager.GameData.MinorRelationshipIconThreshold)
					{
						m_icon.spriteName = NegativeRep1;
					}
					else if (historyNode.Value <= CompanionManager.GameData.MajorRelationshipIconThreshold)
					{
						m_icon.spriteName = NegativeRep2;
					}
					else
					{
						m_icon.spriteName = NegativeRep3;
					}
				}

				// A topic is put in front of the text in brackets, so topic text "X" gives "[X]
				// event text".
				if (!historyNode.Topic.IsNullOrEmpty())
				{
					renderedString = "[" + GuiStringTable.GetStatString(historyNode.Topic, Gender.Neuter) + "] " + renderedString;
				}
			}

			m_descriptionLabel.text = renderedString;
		}

		public void OnColliderTooltip(UnityEngine.GameObject obj, bool over)
		{
			if (over && m_historyNode != null)
			{
				var content = m_historyNode.Text;
				if (!string.IsNullOrEmpty(m_historyNode.SpeakerName))
				{
					// The speaker's name is joined to the line through a string table entry.
					content = m_historyNode.SpeakerName + GuiStringTable.GetText(1883) + content;
				}

				// With no previous line, one tooltip is shown in slot 1 with a bottom-right pivot.
				// Otherwise the current line uses a top-right pivot and the previous line goes to
				// slot 2 with a bottom-right pivot, both anchored at the row's position.
				if (string.IsNullOrEmpty(m_historyNode.PreviousText))
				{
					UIAbilityTooltipManager.Instance.Show(1, new UnityEngine.Rect(transform.position, UnityEngine.Vector2.zero), null, IUIWidgetPivot.BottomRight, new StringTooltip(content));
				}
				else
				{
					
					var prevContent = m_historyNode.PreviousText;
					if (!string.IsNullOrEmpty(m_historyNode.PreviousSpeakerName))
					{
						prevContent = m_historyNode.PreviousSpeakerName + GuiStringTable.GetText(1883) + prevContent;
					}

					UIAbilityTooltipManager.Instance.Show(1, new UnityEngine.Rect(transform.position, UnityEngine.Vector2.zero), null, IUIWidgetPivot.TopRight, new StringTooltip(content));
					UIAbilityTooltipManager.Instance.Show(2, new UnityEngine.Rect(transform.position, UnityEngine.Vector2.zero), null, IUIWidgetPivot.BottomRight, new StringTooltip(prevContent));

				}
			}
			else
			{
				// Leaving the row, or hovering over a header, calls the global tooltip hide.
				UIBaseTooltip.GlobalHide();
			}
		}
	}
}

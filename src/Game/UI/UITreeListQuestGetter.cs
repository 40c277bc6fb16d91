/*
 * Keeps three optional sprites on a tree-list row in step with the quest that row currently holds.
 * The row's data-changed event swaps in the new quest, or null, and redraws. The journal's
 * quest-content event marks that same quest as seen and redraws, which hides the unseen marker.
 * Both subscriptions are made in Awake and dropped in OnDestroy, each only if its source exists at
 * that moment.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Component that reads a Quest object and attaches relevant indicators on it's UITreeListItem component.
    /// </summary>
    public class UITreeListQuestGetter : MonoBehaviour
    {
        [SerializeField] private UISprite UnseenIndicator = null;
        [SerializeField] private UISprite DifficultyIndicator = null;
        [SerializeField] private UISprite EothasIndicator = null;

        private UITreeListItem m_item = null;
        private Quest m_quest = null;

        private void Awake()
        {
            m_item = GetComponent<UITreeListItem>();
            // Double negation uses Unity's object-to-bool conversion, so rows without a
            // UITreeListItem never subscribe and never receive a quest.
            if ( !!m_item )
            {
                m_item.OnDataChanged.Subscribe( OnItemDataChanged );
            }

            if ( UIJournalManager.Instance != null )
            {
                UIJournalManager.Instance.OnQuestContentChanged.Subscribe( OnQuestContentChanged );
            }
        }

        private void OnDestroy()
        {
            if ( !!m_item )
            {
                m_item.OnDataChanged.Unsubscribe( OnItemDataChanged );
            }

            if ( UIJournalManager.Instance != null )
            {
                UIJournalManager.Instance.OnQuestContentChanged.Unsubscribe( OnQuestContentChanged );
            }
        }

        private void OnQuestContentChanged( Quest q )
        {
            // Only the quest this row holds is reacted to; a row with no quest ignores every
            // journal event.
            if ( m_quest != null && m_quest == q )
            {
                QuestManager.MarkQuestAsSeen( q );
                Refresh();
            }
        }

        private void OnItemDataChanged( ITreeListContent data )
        {
            // The `as` cast gives null for non-Quest content, so rows holding other data fall into
            // the branch that hides every indicator.
            m_quest = data == null ? null : data as Quest;

            Refresh();
        }

        private void Refresh()
        {
            if ( m_quest != null )
            {
                if ( UnseenIndicator != null )
                {
                    UnseenIndicator.gameObject.SetActive( !QuestManager.HasQuestBeenSeen(m_quest) );
                }

                if ( EothasIndicator != null )
                {
                    // The doom marker needs both the global challenge flag and a completion date
                    // on the quest; either one missing hides it.
                    EothasIndicator.gameObject.SetActive( ImpendingDoomManager.GodChallengeEnableDoom && m_quest.HasCompletionDate() );
                }

                if ( DifficultyIndicator != null )
                {
                    // Null difficulty info hides the icon rather than leaving the previous row's
                    // sprite name visible.
                    LevelDifficultyIcons difficultyInfo = m_quest.GetDifficultyInfo();
                    if ( difficultyInfo != null )
                    {
                        DifficultyIndicator.spriteName = difficultyInfo.IconName;
                        DifficultyIndicator.gameObject.SetActive( true );
                    }
                    else
                    {
                        DifficultyIndicator.gameObject.SetActive( false );
                    }
                }
            }
            else
            {
                // With no quest, every indicator is hidden so a reused row shows nothing stale.
                if (UnseenIndicator != null)
                {
                    UnseenIndicator.gameObject.SetActive( false );
                }

                if ( DifficultyIndicator != null )
                {
                    DifficultyIndicator.gameObject.SetActive( false );
                }

                if ( EothasIndicator != null )
                {
                    EothasIndicator.gameObject.SetActive( false );
                }
            }
        }
    }
}

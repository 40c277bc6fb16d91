/*
 * Drives a HUD conversation window from the flow chart player that the conversation manager
 * reports as active. On each update it compares that player and its current node with the cached
 * ones, and it also checks a force flag. When any of these has changed, it shows the window, logs
 * the node's text to the console and asks the subclass to rebuild. BuildTextForActiveNode
 * assembles a node's text: it tags glossary terms and colours speaker text. For the window rather
 * than the console, it also appends companion topic reactions and either inlines pending dialogue
 * messages or hands them to the Results panel. Player input moves through the flow chart by way of
 * AdvancePlayerResponse, Continue and MoveToNode, and End hands the player back to the
 * conversation manager. Subclasses supply the tag style, whether speaker tags are allowed, which
 * display modes they accept and how content is rebuilt.
 */
using Game.GameData;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using UnityEngine;
using System.Collections.Generic;

namespace Game.UI
{
    /// <summary>
    /// T must be a type that derives from this window, and it is passed on to the singleton HUD
    /// base.
    /// </summary>
    public abstract class UIBaseConversationWindow<T> : UISingletonHudWindow<T>, IBaseConversationWindow where T : UIBaseConversationWindow<T>
    {
        /// <summary>
        /// Used only for the window's own text; console text uses the colours held by
        /// UIConversationManager instead.
        /// </summary>
        [Tooltip("Color to use for quoted text in this window.")]
        public Color SpeakerTextColor = Color.black;
        [Tooltip("Color to use for descriptive text in this window.")]
        public Color DescriptiveTextColor = Color.black;

        /// <summary>
        /// Applied to dialogue console messages that are inlined into the window text when there is
        /// no Results panel.
        /// </summary>
        public Color EventColor = Color.black;


        #region Properties
        /// <summary>
        /// Passed to GetActiveNodeText when the active node's text is built.
        /// </summary>
        protected abstract Conversation.TextTagStyle TextTagStyle { get; }
        /// <summary>
        /// Combined with the active node's hidden-speaker-name flag, and applied only to text for
        /// the window, never to console text.
        /// </summary>
        protected abstract bool AllowSpeakerTags { get; }

        /// <summary>
        /// Null when nothing is cached or when the player's current flow chart is not a
        /// Conversation.
        /// </summary>
        public Conversation ActiveConversation
        {
            get
            {
                if (m_activeFlowChart == null) return null;
                return m_activeFlowChart.CurrentFlowChart as Conversation;
            }
        }

        public GameObject ActiveSpeaker
        {
            get { return Conversation.GetSpeaker(m_activeFlowChart); }
        }

        public UIConversationResults Results;
        /// <summary>
        /// True when there is no Results panel, when the panel is inactive, or when it has
        /// finished.
        /// </summary>
        public bool AreResultsComplete
        {
            get { return Results == null || !Results.gameObject.activeSelf || Results.IsDone; }
        }

        #endregion

        #region Runtime

        /// <summary>
        /// Compared on every update with the manager's active player. It is cleared by Hide and
        /// also when its CurrentFlowChart becomes null.
        /// </summary>
        protected FlowChartPlayer m_activeFlowChart = null;
        /// <summary>
        /// Holds -1 while nothing is shown, so any real node id counts as a change.
        /// </summary>
        protected int m_currentNodeId = -1;
        /// <summary>
        /// Set by MoveToNode and by Continue so that the next update redraws even when the node id
        /// has not changed.
        /// </summary>
        protected bool m_forceRefresh = false;

        /// <summary>
        /// When this returns false for the active player's display mode, the window hides instead
        /// of showing.
        /// </summary>
        protected abstract bool AcceptsDisplayMode(FlowChartPlayer.DisplayMode mode);
        protected abstract void CheckRebuildContent();
        #endregion

        #region Window Methods
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            CanDeactivate = false;
        }
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Null when no ConversationManager exists, which leads to the window being hidden
            // below.
            FlowChartPlayer newActiveFlowChart = ConversationManager.Instance ? ConversationManager.Instance.GetActiveConversationForHUD() : null;
            // Drops a cached player whose flow chart has finished, so that the comparison below
            // treats the player as new.
            if (m_activeFlowChart != null && m_activeFlowChart.CurrentFlowChart == null)
            {
                m_activeFlowChart = null;
            }

            if (newActiveFlowChart == null)
            {
                HideWindow();

                // Nothing else to do.
                return;
            }

            // Without a window manager, WindowCanShow cannot be asked, so the update stops here.
            if (UIWindowManager.Instance == null)
            {
                return;
            }

            // Go on only if the window is already showing or the manager would let it show now.
            if (WindowActive() || UIWindowManager.Instance.WindowCanShow(this))
            {
                // Redraw when the player differs, or when the same player has moved (for example,
                // node 12 cached and the player now at 15), or when a refresh was forced.
                if (newActiveFlowChart != m_activeFlowChart || (m_activeFlowChart != null && (m_currentNodeId != m_activeFlowChart.CurrentNodeID || m_forceRefresh)))
                {
                    // On rejection, the cached player and node are left as they were here.
                    if (AcceptsDisplayMode(newActiveFlowChart.FlowChartDisplayMode))
                    {
                        // The cache is assigned before ShowWindow because Show reads
                        // m_activeFlowChart for analytics.
                        m_activeFlowChart = newActiveFlowChart;
                        m_currentNodeId = m_activeFlowChart.CurrentNodeID;
                        ShowWindow();
                        // The console entry is written before the subclass rebuilds its content.
                        OnPostMoveToNode();
                        CheckRebuildContent();
                    }
                    else
                    {
                        HideWindow();
                    }
                }
                else
                {
                    // Prevent the console from getting too full as a result of "no more text" messages.
                    Console.Instance.ClearDialogueMessages();

                }                
            }            
        }

        /// <summary>
        /// With forConsole set, only glossary tags and speaker colouring (using the manager's
        /// colours, with speaker tags always on) are applied, and isFirstLine is ignored. Otherwise
        /// the text is also post-processed and extended with reactions and messages, and dialogue
        /// messages are fetched from the console as a side effect.
        /// </summary>
        public string BuildTextForActiveNode(bool forConsole, bool isFirstLine)
        {
            // Used only to skip a reaction from the companion who speaks this node.
            FlowChartNode activeNode = ActiveConversation.GetActiveNode(m_activeFlowChart);

            string resultText = ActiveConversation.GetActiveNodeText(
                m_activeFlowChart,
                TextTagStyle,
                true);

            // Speaker tags apply only if the node shows its speaker's name and the subclass allows
            // them.
            bool allowSpeakerTags = !ActiveConversation.IsSpeakerNameOfActiveNodeHidden(m_activeFlowChart) && AllowSpeakerTags;

            // Glossary tags are added before speaker colouring, in both paths.
            resultText = Glossary.AddUrlTags(resultText, GlossaryInsertParams.ForLore);

            if (forConsole)
            {               
                resultText = ConversationUtilities.ProcessSpeakerText(resultText, ActiveSpeaker, UIConversationManager.Instance.SpeakerTextColor, UIConversationManager.Instance.DescriptiveTextColor, true); 
            }
            else
            {
                resultText = PostprocessNodeText(resultText, isFirstLine);
                resultText = ConversationUtilities.ProcessSpeakerText(resultText, ActiveSpeaker, SpeakerTextColor, DescriptiveTextColor, allowSpeakerTags);

                // Null when there is no PartyManager, in which case no reactions are added.
                List<CompanionTopicTriggerEvent> triggers = PartyManager.Instance ? PartyManager.Instance.GetTopicTriggers() : null;
                if (triggers != null && triggers.Count > 0)
                {
                    // This newline, together with the one that starts each reaction, leaves a
                    // blank line before the first reaction; each reaction also ends with its own
                    // newline.
                    resultText += "\n";
                    foreach (CompanionTopicTriggerEvent topicTrigger in triggers)
                    {
                        // Skip the companion who is speaking the active line
                        if(activeNode.GetSpeakerGuid() != topicTrigger.Companion.SpeakerID)
                        {
                            string commentary = topicTrigger.Companion.GetTopicReactionLine(topicTrigger.Axis, topicTrigger.ChangeStrength);
                            // The topic name is shown in square brackets before the reaction line.
                            commentary = "[" + GuiStringTable.GetStatString(topicTrigger.Topic, Gender.Neuter) + "] " + commentary;
                            // Speaker tags are off for reactions, and the companion object is
                            // looked up by its GUID.
                            resultText += "\n" + ConversationUtilities.ProcessSpeakerText(commentary, InstanceID.GetObjectByID(topicTrigger.Companion.CompanionGuid), SpeakerTextColor, DescriptiveTextColor, false) + "\n";
                        }
                    }
                }

                List<ConsoleMessage> messages;
                // Without a Results panel, the messages are inlined as coloured text.
                if (Results == null)
                {
                    messages = Console.Instance.FetchDialogueMessages();
                    if (messages != null && messages.Count > 0)
                    {
                        resultText += "\n";
                        foreach (ConsoleMessage message in messages)
                        {
                                // Force the event messages to use the event color
                                string tempMessageText = "<g>" + TextTagging.ColorizeText(message.Message, EventColor) + "</g>";
                                // Any green colour tag left in the message is swapped for the
                                // event colour tag.
                                tempMessageText = tempMessageText.Replace(TextTagging.CreateColorTag(Color.green), TextTagging.CreateColorTag(EventColor));

                                resultText += "\n" + tempMessageText;
                        }
                    }
                }
                else
                {
                    // With a Results panel, the messages go to the panel and are not added to the
                    // returned text.
                    Results.Load(Console.Instance.FetchDialogueMessages());
                }
            }

            return resultText;
        }

        /// <summary>
        /// Clears pending success checks, pops all party behaviours, cancels scene transitions and
        /// records a conversation start before showing the window.
        /// </summary>
        protected override void Show()
        {
            UIScriptedInteractionSuccessNotification.ClearOutstandingChecks();

            if (PartyManager.Instance)
            {
                PartyManager.Instance.PartyPopAllBehaviors(true);
            }
            SceneTransition.CancelAllSceneTransitions();
            if (AnalyticsManager.Instance != null)
            {
                // Requires m_activeFlowChart and its current flow chart to be set.
                AnalyticsManager.Instance.ConversationStateChanged(AnalyticsManager.EConversationState.ConversationStart, m_activeFlowChart.CurrentFlowChart.DebugName);
            }
            base.Show();
        }

        /// <summary>
        /// Resetting the cache makes the next update treat any active player as new.
        /// </summary>
        protected override bool Hide(bool forced)
        {
            Console.Instance.ClearDialogueMessages();

            m_activeFlowChart = null;
            m_currentNodeId = -1;

            return base.Hide(forced);
        }
        #endregion

        #region Conversation
        /// <summary>
        /// Builds the chosen response's text with the Beginning tag style, coloured as the player's
        /// speech, and gives it to the hook before moving. Analytics records the current node id
        /// and the chosen node id, so it must run before MoveToNode. If the new node offers no
        /// responses, the code moves one node further, or ends the conversation when there is no
        /// next node.
        /// </summary>
        public void AdvancePlayerResponse(int nodeId)
        {
            string originalText = ActiveConversation.GetNodeText(m_activeFlowChart, m_activeFlowChart.CurrentFlowChart.GetNode(nodeId), Conversation.TextTagStyle.Beginning);
            string playerText = ConversationUtilities.ProcessSpeakerText(originalText, ComponentUtils.GetGameObject(GameState.PlayerCharacter), SpeakerTextColor, DescriptiveTextColor, AllowSpeakerTags);
            OnWillAdvanceToPlayerResponse(playerText);
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.ConversationResponse(m_activeFlowChart.CurrentFlowChart.DebugName, m_activeFlowChart.CurrentNodeID.ToString(), nodeId.ToString());
            }
            MoveToNode(nodeId);
            OnPostMoveToNode();

            // If there are no response lines, just advance to the next node
            {
                List<PlayerResponseNode> responseNodes = ActiveConversation.GetResponseNodes(m_activeFlowChart);
                if (responseNodes.Count == 0)
                {
                    // Only one node is skipped this way; there is no loop.
                    FlowChartNode nextNode = ActiveConversation.GetNextNode(m_activeFlowChart);
                    if(nextNode != null)
                    {
                        MoveToNode(nextNode.NodeID);
                        m_forceRefresh = true;
                    }
                    else
                    {
                        End();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the refresh flag and stops any audio on the current speaker or player before
        /// leaving the node. An id that the conversation cannot resolve ends the conversation
        /// instead of moving.
        /// </summary>
        public void MoveToNode( int nodeid )
        {
            m_forceRefresh = true;

            GameObject speakerOrPlayer = ActiveConversation.GetSpeakerOrPlayer(m_activeFlowChart);
            if (speakerOrPlayer)
            {
                AudioSource speaker = speakerOrPlayer.GetComponent<AudioSource>();
                if (speaker != null)
                {
                    speaker.Stop();
                }
            }

            FlowChartNode node = ActiveConversation.GetNode(nodeid);

            if (node == null)
            {
                End();
            }
            else
            {                
                ActiveConversation.MoveToNode(nodeid, m_activeFlowChart);
            }
        }

        public FlowChartPlayer GetFlowChartPlayer() { return m_activeFlowChart; }

        /// <summary>
        /// With a Results panel, the first call reveals held content, and later calls speed up
        /// playback until it is done. Only after that does the conversation advance to the next
        /// node, or end when there is none.
        /// </summary>
        public void Continue()
        {

            // Check for procedural node
            if (Results != null)
            {
                if (Results.IsHoldingContent)
                {
                    Results.gameObject.SetActive(true);
                    Results.IsHoldingContent = false;
                    m_forceRefresh = true;
                    // Called after the refresh flag is set, so that the next update redraws with
                    // the revealed results.
                    Game.UI.UIInteractionManager.UpdateResultsAfterNodeChange();
                    return;
                }
                else if (!Results.IsDone)
                {
                    Results.SetSpeed(5.0f);
                    return;
                }
            }
            

            // No procedural node, continue conversation normally
            FlowChartNode goToNode = null;
            // With no active conversation, goToNode stays null and the conversation ends.
            if (ActiveConversation != null)
            {
                goToNode = ActiveConversation.GetNextNode(m_activeFlowChart);
            }

            // The response sound plays whether the conversation ends or moves on.
            UIAudioManager.Instance.Play(UIAudioEventType.ConversationResponse);

            if (goToNode == null)
            {
                End();
            }
            else
            {
                OnWillContinue();
                MoveToNode(goToNode.NodeID);
            }
        }

        public void End()
        {
            // Passes the cached player, which can be null if the window has been hidden.
            ConversationManager.Instance.EndConversation(m_activeFlowChart);
        }

        /// <summary>
        /// Matches the first case in Continue, where a press only reveals held content.
        /// </summary>
        public bool HasProceduralNode()
        {
            return Results != null && Results.IsHoldingContent;
        }

        #endregion

        #region Overrideable Methods
        protected virtual string PostprocessNodeText(string line, bool isFirstLine) { return line; }        
        protected virtual void OnWillAdvanceToPlayerResponse(string processedText) { }
        protected virtual void OnWillContinue() { }        

        /// <summary>
        /// Called from OnyxUpdate and from AdvancePlayerResponse. It logs the console form of the
        /// node text, trimmed, with the active speaker.
        /// </summary>
        protected virtual void OnPostMoveToNode()
        {
            
            Console.AddMessage(BuildTextForActiveNode(true, true).Trim(), ActiveSpeaker, ConsoleState.DialogueBig);
        }
        #endregion
    }
}

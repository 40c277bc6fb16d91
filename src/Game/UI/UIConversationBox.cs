/*
 * Shows a single conversation text box in one of two layouts: a portrait panel, or a wider panel
 * without a portrait. FillContent fills a live box from the flow chart, choosing the layout by
 * whether a portrait texture is found. A box that has a Responses component instead shows the
 * player's portrait and response list. History entries are made with CopyBoxForHistory,
 * CopyTextForHistory and AppendBox, which read the source box's PortraitTexture.mainTexture to
 * pick the layout; SetPortrait nulls that texture when no portrait exists. Background widths in
 * history are set from the distance to the Padding object, minus the padding's width for speakers
 * outside the party.
 */
using System;
using OEIFormats.FlowCharts;
using UnityEngine;

namespace Game.UI
{
	public class UIConversationBox : MonoBehaviour 
	{
        //Portrait Style
        public UISprite Background;
        public UISprite NoPortraitBackground;
        public UISprite BackgroundGradient;
        public UISprite NoPortraitGradient;
        public UITexture PortraitTexture;	
		public GameObject TextPanel;
		public TMPro.TextMeshPro Label;

        //No Portrait Style
        public GameObject NoPortraitTextPanel;
        public TMPro.TextMeshPro NoPortraitLabel;
        
        public UIConversationResponses Responses;
        public UIDraggablePanel DragPanel;
        public UIDraggablePanel DragPanelNoPortrait;
        public UITexture Padding;

        /// <summary>
        /// Multiplies alpha for gradient colours. For example, a player colour alpha of 1.0 gives
        /// 0.01.
        /// </summary>
        public float GradientColorAlphaRatio = 0.01f;

        private GameObject m_speakerObject;
        private string m_text;
        /// <summary>
        /// Only cleared or copied in this class; it is never filled from the flow chart here.
        /// </summary>
        private string m_speakerName;

        public void FillContent( FlowChartPlayer activeFlowChart )
        {
            // True when the node has no speaker, in which case the speaker is looked up again with
            // the second argument set.
            bool isPlayerDiaog = false;
            m_speakerObject = Conversation.GetSpeaker(activeFlowChart);
            if (m_speakerObject == null)
            {
                isPlayerDiaog = true;
                m_speakerObject = Conversation.GetSpeaker(activeFlowChart, true);
            }

            // Response boxes always show the player, whatever speaker was found above.
            if (Responses != null)
            {
                m_speakerObject = GameState.PlayerCharacter.gameObject;
                BackgroundGradient.color = GetPlayerColor();
                SetPortrait(m_speakerObject);

                Responses.Set(activeFlowChart);
	        }
            else
            {
                // Uses the window form of the text, treated as a first line, and counts its words.
                m_text = UIConversationManager.Instance.BuildTextForActiveNode(false, true);
                GameState.CountWords(m_text);
                // Otherwise the name keeps whatever value it had before.
                if (UIConversationManager.Instance.ActiveConversation.IsSpeakerNameOfActiveNodeHidden(activeFlowChart) || isPlayerDiaog)
                {
                    m_speakerName = String.Empty;
                }

                // The layout follows whether a portrait texture is found for the speaker.
                if (SetPortrait(m_speakerObject))
                {
                    NoPortraitTextPanel.SetActive(false);
                    TextPanel.SetActive(true);
                    BackgroundGradient.color = ConversationUtilities.GetColorOverrideAlpha(m_speakerObject, 0f, GradientColorAlphaRatio);
                    Label.text = m_text;
                }
                else
                {
                    TextPanel.SetActive(false);
                    NoPortraitTextPanel.SetActive(true);
                    NoPortraitGradient.color = ConversationUtilities.GetColorOverrideAlpha(m_speakerObject, 0f, GradientColorAlphaRatio);
                    NoPortraitLabel.text = m_text;
                }
            }
        }

        public void CopyBoxForHistory( UIConversationBox box )
        {
            m_speakerObject = box.SpeakerObject;
            m_speakerName = box.SpeakerName;
            m_text = box.Text;
            // A null portrait texture in the source box means it used the no-portrait layout, so
            // the copy uses the same layout.
            if (box.PortraitTexture.mainTexture == null)
            {
                TextPanel.SetActive(false);
                NoPortraitTextPanel.SetActive(true);
                NoPortraitGradient.color = box.NoPortraitGradient.color;
                PortraitTexture.mainTexture = null;
                NoPortraitLabel.text = m_text;

                // Example: background x at -300 and padding x at 200 give 500. A party speaker
                // gets a width of 500; others get 500 minus the padding's x scale, so a scale of
                // 40 gives 460.
                float scaleExtents = Math.Abs(NoPortraitBackground.transform.localPosition.x - Padding.transform.localPosition.x);
                if (IsPartyDialogue)
                {
                    NoPortraitBackground.transform.localScale = new Vector3(scaleExtents, NoPortraitBackground.transform.localScale.y, NoPortraitBackground.transform.localScale.z);
                }
                else
                {
                    float scalePadding = scaleExtents - Padding.transform.localScale.x;
                    NoPortraitBackground.transform.localScale = new Vector3(scalePadding, NoPortraitBackground.transform.localScale.y, NoPortraitBackground.transform.localScale.z);
                }
            }
            else
            {
                NoPortraitTextPanel.SetActive(false);
                TextPanel.SetActive(true);
                BackgroundGradient.color = box.BackgroundGradient.color;
                PortraitTexture.mainTexture = box.PortraitTexture.mainTexture;
                Label.text = m_text;

                float scaleExtents = Math.Abs(Background.transform.localPosition.x - Padding.transform.localPosition.x);
                if (IsPartyDialogue)
                {
                    Background.transform.localScale = new Vector3(scaleExtents, Background.transform.localScale.y, Background.transform.localScale.z);
                }
                else
                {
                    float scalePadding = scaleExtents - Padding.transform.localScale.x;
                    Background.transform.localScale = new Vector3(scalePadding, Background.transform.localScale.y, Background.transform.localScale.z);
                }
            }
        }

        /// <summary>
        /// By default the text is shown as the player's, with a portrait. Both branches use the
        /// full extent width, with no party check.
        /// </summary>
        public void CopyTextForHistory( string text, bool usePlayerPortrait = true)
        {
            m_text = text;
            if (usePlayerPortrait)
            {
                m_speakerObject = GameState.PlayerCharacter.gameObject;
                NoPortraitTextPanel.SetActive(false);
                TextPanel.SetActive(true);
                BackgroundGradient.color = GetPlayerColor();
                SetPortrait(m_speakerObject);
                Label.text = m_text;

                float scaleExtents = Math.Abs(Background.transform.localPosition.x - Padding.transform.localPosition.x);
                Background.transform.localScale = new Vector3(scaleExtents, Background.transform.localScale.y, Background.transform.localScale.z);
            }
            else
            {
                TextPanel.SetActive(false);
                NoPortraitTextPanel.SetActive(true);
                NoPortraitLabel.text = m_text;

                float scaleExtents = Math.Abs(NoPortraitBackground.transform.localPosition.x - Padding.transform.localPosition.x);
                NoPortraitBackground.transform.localScale = new Vector3(scaleExtents, NoPortraitBackground.transform.localScale.y, NoPortraitBackground.transform.localScale.z);
            }
        }

        /// <summary>
        /// Joins the texts with a blank line. The label that is updated is chosen by the appended
        /// box's portrait, not by this box's.
        /// </summary>
        public void AppendBox(UIConversationBox box)
        {
            m_text += "\n\n" + box.Text;
            if (box.PortraitTexture.mainTexture == null)
            {
                NoPortraitLabel.text = m_text;
            }
            else
            {
                Label.text = m_text;
            }
        }

        /// <summary>
        /// Keeps the manager's player name colour and scales only its alpha.
        /// </summary>
        public Color GetPlayerColor()
        {
            Color playerColor = UIConversationManager.Instance.ConversationPlayerNameColor;
            playerColor.a = playerColor.a * GradientColorAlphaRatio;
            return playerColor;
        }

		public void HandleInput()
		{
			if (Responses != null)
			{
				Responses.HandleInput();
			}
		}

		/// <summary>
		/// Both panels are reset because either layout may be the active one.
		/// </summary>
		public void ResetPosition()
		{	
            if (DragPanel)
            {
                DragPanel.ResetPosition();
            }

            if (DragPanelNoPortrait)
            {
                DragPanelNoPortrait.ResetPosition();
            }
		}

		public void Clear()
		{
			if (Responses)
			{
				Responses.Clear();
			}
		}

        public GameObject SpeakerObject { get { return m_speakerObject; } }
        public string SpeakerName { get { return m_speakerName; } }
        public string Text { get { return m_text; } }

        /// <summary>
        /// A null speaker counts as party dialogue, so it gets the wider history background.
        /// </summary>
        public bool IsPartyDialogue
        {
            get { return m_speakerObject == null || Onyx.SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(m_speakerObject); }
        }

        /// <summary>
        /// When no portrait exists, the texture is hidden and nulled, and history copies later rely
        /// on that null. Returns whether a portrait was set.
        /// </summary>
        private bool SetPortrait( GameObject from )
        {
			var texture = Portrait.GetTexture(from, Portrait.Style.ConversationLarge);

			if (texture == null)
			{
	            PortraitTexture.gameObject.SetActive(false);
                PortraitTexture.mainTexture = null;
                return false;
			}
            else
            {
				PortraitTexture.gameObject.SetActive(true);
                PortraitTexture.mainTexture = texture;
                return true;
            }
        }
    }
}

/*
 * Types out a list of console messages, such as ship duel log lines and item rewards, with a timed
 * typewriter animation for each message. Load resets state, builds the text and leaves the object
 * inactive until its owner activates it. On enable, it plays the item reward sound if the last
 * classified message was an item. UpdateText rewrites the label after each message to measure its
 * character count, then animates only the newly added characters after that message's delay.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Game.GameData;
using Onyx;

namespace Game.UI
{
	public class UIConversationResults : OnyxBehavior
	{
		[SerializeField] TMP_Text m_text;
		[SerializeField, Tooltip("Delay (in seconds) before the first message will be posted.")] float m_firstMessageDelay;
		[SerializeField, Tooltip("Default interval between messages being shown (seconds).")] float m_defaultInterval;

		public bool IsHoldingContent { get; set; }
		public bool IsDone { get { return m_typewriter.IsDone; } }

		TypewriterText m_typewriter;
		List<ConsoleMessage> m_messages;

		ResultType m_resultType;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_typewriter = m_text.GetComponent<TypewriterText>();
			gameObject.SetActive(false);
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			if(m_resultType == ResultType.ItemReward)
			{
				UIAudioManager.Instance.Play(ScriptedInteractionAudioEventType.ItemsRewarded);
			}
		}

		public void Load(List<ConsoleMessage> messages)
		{
			m_resultType = ResultType.None;
			m_messages = messages;
			m_typewriter.ResetAnimation();
			SetSpeed(1.0f);
			UpdateText();
			// True only for a non-null, non-empty list.
			IsHoldingContent = (m_messages != null && m_messages.Count > 0);
			gameObject.SetActive(false);
		}

		public void SetSpeed(float factor)
		{
			m_typewriter.SpeedFactor = factor;
		}

		private void UpdateText()
		{
			string text = string.Empty;
			if(m_messages != null)
			{
				// Delays start at m_firstMessageDelay and grow by m_defaultInterval per message,
				// but cannon messages overwrite them with fixed slots.
				float totalDelay = m_firstMessageDelay;
				int prevCharCount = 0;
				int charCount = 0;

				// Calculate how many messages are simulating cannon fire for the current fire effect.
				int numCannonFireEffects = 0;
				foreach(ConsoleMessage message in m_messages)
				{
					ShipDuelLogMessage logMessage = message.UserData as ShipDuelLogMessage;
					if(logMessage != null && logMessage.Type == ShipDuelLogMessage.MessageType.CannonFire)
					{
						++numCannonFireEffects;
					}
				}

				int currentCannonEffectIndex = 0;
				int currentCannonResultIndex = 0;

				for(int i = 0; i < m_messages.Count; ++i)
				{
					ConsoleMessage message = m_messages[i];
					ShipDuelLogMessage logMessage = message.UserData as ShipDuelLogMessage;
					string beginTag = string.Empty;
					string endTag = string.Empty;

					if (logMessage != null)
					{
						// Nested lines get a 3-em indent per level. The end tag indents the text
						// one level further past the bullet so wrapped lines align, and each
						// opened tag is closed below.
						if (logMessage.IndentLevel > 0)
						{
							beginTag = TextTagging.CreateEmsIndentTag(3 * logMessage.IndentLevel);
						}

						endTag = TextTagging.CreateEmsIndentTag(3 * (logMessage.IndentLevel + 1));

						if (logMessage.Type == ShipDuelLogMessage.MessageType.CannonFire)
						{
							// Shots are spaced CannonInstanceDelay apart starting at zero, and
							// misses or damage follow after all shots plus CannonResultDelay. With
							// two shots, two hits, an instance delay of 0.5 and a result delay of
							// 1, shots start at 0 and 0.5 and hits at 2 and 2.5.
							totalDelay = currentCannonEffectIndex * ShipDuelSettingsGameData.Instance.CannonInstanceDelay;
							++currentCannonEffectIndex;
						}
						else if (logMessage.Type == ShipDuelLogMessage.MessageType.CannonMiss
							|| logMessage.Type == ShipDuelLogMessage.MessageType.Damage)
						{
							totalDelay = (numCannonFireEffects + currentCannonResultIndex) * ShipDuelSettingsGameData.Instance.CannonInstanceDelay + ShipDuelSettingsGameData.Instance.CannonResultDelay;
							++currentCannonResultIndex;
						}

						m_resultType = ResultType.ShipDuelMessage;
					}
					else if(message.UserData is ItemGameData)
					{
						m_resultType = ResultType.ItemReward;
					}
					// Green color tags are stripped from the message text.
					text += beginTag + " • " + endTag + message.Message.Replace(TextTagging.CreateColorTag(Color.green), string.Empty);

					if (!string.IsNullOrEmpty(beginTag))
					{
						text += "</indent>";
					}

					if (!string.IsNullOrEmpty(endTag))
					{
						text += "</indent>";
					}

					text += '\n';

					// Need to update the displayed text in order to get accurate character count.
					m_text.text = text;
					m_text.Reposition();
					charCount = m_text.textInfo.characterCount;

					if(m_typewriter)
					{
						// Animates only the characters this message added, starting at
						// prevCharCount, after totalDelay.
						TypewriterText.Animation toAnimation = m_typewriter.StartAnimation(prevCharCount, charCount - prevCharCount, totalDelay);

						if (logMessage != null)
						{
							toAnimation.OnAnimationStart += logMessage.NotifyMessageShown;

							if (logMessage.DamageInfo != null)
							{
								// A damage sound can be notified ahead of its text: with a delay
								// of 2.5 and a jumpstart of 0.4, a dummy animation fires the
								// notification at 2.1. If the jumpstart is not shorter than the
								// delay, the notification is sent at once.
								float jumpstart = logMessage.GetDamageSoundJumpstart();
								if (jumpstart < totalDelay)
								{
									TypewriterText.Animation dummyAnimation = m_typewriter.StartDummyAnimation(totalDelay - jumpstart);
									dummyAnimation.OnAnimationStart += logMessage.NotifyMessageJumpstart;
								} 
								else
								{
									logMessage.NotifyMessageJumpstart();
								}
							}
							else
							{
								logMessage.NotifyMessageJumpstart();
							}
						}
					}

					prevCharCount = charCount;
					totalDelay += m_defaultInterval;
				}
			}

			// This final assignment also leaves the label empty when there are no messages.
			m_text.text = text;
		}

		private enum ResultType
		{
			None,
			ShipDuelMessage,
			ItemReward,
		}
	}
}

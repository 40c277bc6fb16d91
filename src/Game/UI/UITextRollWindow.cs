/*
 * Plays a scripted text roll. The story text is split into paragraphs, each is hidden behind a
 * transparent TextMeshPro alpha tag, and then each is faded in one at a time while its voice event
 * plays, with optional scripted music pushed for the whole roll. StartTextRoll starts the single
 * coroutine. While it runs, OnyxUpdate watches input: it either sets the skip flag that the
 * coroutine polls or aborts everything. Both the normal end and the abort do the same teardown:
 * pop the music, fade to black, hide the window and broadcast OnTextRollComplete.
 */
using Game.GameData;
using Onyx;
using System.Collections;
using UnityEngine;

namespace Game.UI
{
    public class UITextRollWindow : UISingletonHudWindow<UITextRollWindow>
    {
        public UICapitularLabel CapitularParent;

        public TMPro.TextMeshPro[] CapitularLabels;

        public TMPro.TextMeshPro TextLabel;

        public UIPanel TextPanel;

        public UIAnchor TextAnchor;

        public float FadeOnTime = 4.0f;

        string[] m_paragraphs;

        string m_fullText;

        string m_capitularText;

        /// <summary>
        /// Set from input in OnyxUpdate and read by the coroutine. Only the start of a roll and the
        /// wait between paragraphs clear it, so a press during the last fade or the final hold also
        /// makes the fade-out instant.
        /// </summary>
        bool m_skipParagraphPressed = false;

        /// <summary>
        /// Records whether PushScriptedMusic ran, so the abort path pops music only if it was
        /// pushed.
        /// </summary>
        bool m_musicPushed = false;

        /// <summary>
        /// Non-null exactly while a roll is running. It is the guard against overlapping rolls and
        /// the handle the abort path passes to StopCoroutine.
        /// </summary>
        IEnumerator m_routine;

        TextRollSettingsGameData m_settings;

        public void StartTextRoll(TextRollSettingsGameData settings)
        {
            // A second request while a roll runs is ignored rather than queued.
            if (m_routine != null)
                return;

            m_routine = RunTextRollRoutine(settings);
            StartCoroutine(m_routine);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (m_routine != null)
            {
                if (GameInput.GetControlDown(MappedControl.CLOSE_WINDOW))
                {
                    GameInput.HandleAllKeys();

                    // The abort repeats the coroutine's end-of-roll teardown, and it stops every
                    // paragraph's audio because it cannot tell which one is playing.
                    StopCoroutine(m_routine);
                    m_routine = null;
                    for (int i = 0; i < m_settings.ParagraphAudioNames.Count; ++i)
                    {
                        GlobalAudioManager.Instance.StopEvent(m_settings.ParagraphAudioNames[i]);
                    }

                    if (m_musicPushed && !string.IsNullOrEmpty(m_settings.StartAudioEvent))
                    {
                        GameMusicManager.Instance.PopScriptedMusic();
                        m_musicPushed = false;
                    }

                    m_settings = null;
                    FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script);
                    HideWindow(false);
                    ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnTextRollComplete);
                }

                m_skipParagraphPressed |= GameInput.GetControlDown(MappedControl.CONV_CONTINUE);
            }

        }

        void ResetTextRoll()
        {
            // The labels stay opaque and the panel is fully transparent, so nothing is visible
            // until the panel alpha is raised after the two-second wait.
            SetLabelAlpha(1.0f);
            TextPanel.alpha = 0.0f;
        }

        IEnumerator RunTextRollRoutine(TextRollSettingsGameData settings)
        {
            m_musicPushed = false;
            m_skipParagraphPressed = false;
            m_settings = settings;
            ShowWindow();
            ResetTextRoll();

            CapitularParent.enabled = false;
            CapitularParent.text = settings.GetTextRollString();
            // The text is read back from TextLabel and the first capitular label after assigning
            // CapitularParent, and these copies are restored once the roll ends.
            m_fullText = TextLabel.text;
            m_capitularText = CapitularLabels[0].text;

            // Blank lines are dropped, so paragraph indices count only non-empty lines. They must
            // line up with ParagraphTimings and ParagraphAudioNames.
            m_paragraphs = m_fullText.Split(new string[] { "\n", "\r", "\n\r" }, System.StringSplitOptions.RemoveEmptyEntries);

            yield return null;
            yield return null;
            yield return null;
            yield return null;

            if (!string.IsNullOrEmpty(m_settings.StartAudioEvent))
            {
                GameMusicManager.Instance.PushScriptedMusic(m_settings.StartAudioEvent);
                m_musicPushed = true;
            }

            yield return new WaitForSecondsRealtime(2.0f);

            TextPanel.alpha = 1.0f;
            TextAnchor.gameObject.SetActive(false);
            TextAnchor.gameObject.SetActive(true);

            TextAnchor.Reposition();

            for (int i = 0; i < m_paragraphs.Length; ++i)
            {
                // Prefixing each paragraph with a zero alpha tag hides it. The fade loop later
                // finds the paragraph by this exact tag plus text.
                TextLabel.text = TextLabel.text.Replace(m_paragraphs[i], "<alpha=#00>" + m_paragraphs[i]);
                TextLabel.Reposition();
            }
            for (int i = 0; i < CapitularLabels.Length; ++i)
            {
                CapitularLabels[i].text = "<alpha=#00>" + CapitularLabels[i].text;
                CapitularLabels[i].Reposition();
            }
            TextPanel.alpha = 1.0f;

            for (int currentParagraph = 0; currentParagraph < m_paragraphs.Length; ++currentParagraph)
            {
                if (currentParagraph > 0)
                {
                    float delay = 0.0f;
                    // The fade already used FadeOnTime seconds, so only the remainder of the
                    // previous paragraph's timing is waited here. For example, a timing of 10 with
                    // FadeOnTime 4 adds 6 more seconds.
                    while (delay < settings.ParagraphTimings[currentParagraph - 1] - FadeOnTime)
                    {
                        yield return null;
                        delay += Time.unscaledDeltaTime;

                        if (m_skipParagraphPressed)
                        {
                            m_skipParagraphPressed = false;
                            break;
                        }
                    }

                    GlobalAudioManager.Instance.StopEvent(settings.ParagraphAudioNames[currentParagraph - 1]);
                }

                int fadeTimer = 0;
                float fadeTimerFloat = 0.0f;
                string hexValue = "00";

                GlobalAudioManager.Instance.PlayEvent(settings.ParagraphAudioNames[currentParagraph]);

                // A skip press jumps the fade straight to full opacity in one frame.
                while (fadeTimerFloat < FadeOnTime)
                {
                    fadeTimerFloat += Time.unscaledDeltaTime;

                    if (m_skipParagraphPressed)
                    {
                        fadeTimerFloat = FadeOnTime;
                    }

                    // Maps fade progress onto an alpha of 1 to 256. At half time Lerp gives 128.5,
                    // which truncates to 128, shown as hex 80. At the end 256 prints as 100, which
                    // is clamped to FF below.
                    fadeTimer = (int)(Mathf.Lerp(1, 256, fadeTimerFloat/FadeOnTime));
                    string newHexValue = fadeTimer.ToString("X2");

                    if (newHexValue == "100")
                    {
                        newHexValue = "FF";
                    }

                    // The tag is matched by its previous value, so hexValue must always hold the
                    // tag currently in the text, or the replace finds nothing and the fade stalls.
                    TextLabel.text = TextLabel.text.Replace("<alpha=#" + hexValue + ">" + m_paragraphs[currentParagraph], "<alpha=#" + newHexValue + ">" + m_paragraphs[currentParagraph]);
                    if (currentParagraph == 0)
                    {
                        // Only the first paragraph has a capitular
                        for (int i = 0; i < CapitularLabels.Length; ++i)
                        {
                            CapitularLabels[i].text = CapitularLabels[i].text.Replace("<alpha=#" + hexValue + ">", "<alpha=#" + newHexValue + ">");
                        }
                    }
                    hexValue = newHexValue;

                    yield return null;
                }
            }

            float finalDelay = 0.0f;
            // The last paragraph holds for its full timing, not its timing minus FadeOnTime.
            while (finalDelay < settings.ParagraphTimings[settings.ParagraphTimings.Count - 1])
            {
                yield return null;
                finalDelay += Time.unscaledDeltaTime;

                if (m_skipParagraphPressed)
                {
                    GlobalAudioManager.Instance.StopEvent(settings.ParagraphAudioNames[settings.ParagraphTimings.Count - 1]);

                    break;
                }
            }

            // Restoring the untagged text removes all alpha tags, so the panel alpha alone drives
            // the fade-out.
            TextLabel.text = m_fullText;
            for (int i = 0; i < CapitularLabels.Length; ++i)
            {
                CapitularLabels[i].text = m_capitularText;
            }

            while (TextPanel.alpha > 0.0f)
            {
                // Dividing by 5 takes the panel from 1 to 0 in about five seconds of unscaled
                // time.
                TextPanel.alpha = Mathf.Max(0.0f, TextPanel.alpha - Time.unscaledDeltaTime / 5.0f);
                if (m_skipParagraphPressed)
                {
                    TextPanel.alpha = 0.0f;
                    break;
                }
                yield return null;
            }

            yield return new WaitForSecondsRealtime(3.0f);

            if (m_musicPushed && !string.IsNullOrEmpty(m_settings.StartAudioEvent))
            {
                GameMusicManager.Instance.PopScriptedMusic();
                m_musicPushed = false;
            }

            m_routine = null;
            m_settings = null;
            FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script);
            HideWindow(false);
            ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnTextRollComplete);
        }

        void SetLabelAlpha(float alpha)
        {
            TextLabel.alpha = alpha;
            foreach (var label in CapitularLabels)
            {
                label.alpha = alpha;
            }
        }

        float GetLabelAlpha()
        {
            return TextLabel.alpha;
        }
    }
}

/*
 * Runs a single HUD popup that pages through a tutorial's Display entries. ShowTutorial stores the
 * tutorial, opens the window and draws the current page. Back and Next move m_currentIndex and
 * redraw, and Next past the last page closes the window. Hide resets the page to 0 and the
 * tutorial to Empty, which DisplayTutorial treats as nothing to draw. The window also closes on
 * game reset and whenever the show-tutorials option is off.
 */
using System;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UITutorialBox : UISingletonHudWindow<UITutorialBox>
	{
		public TextMeshPro TitleLabel;
		public TextMeshPro ContentLabel;
		public TextMeshPro PageLabel;
		public UIDynamicLoadTexture Image;
		public MiniMovieManager MiniMovie;
		public UIWidget CloseButton;
		public UIMultiSpriteImageButton DisableButton;
		public UIMultiSpriteImageButton BackButton;
		public UIMultiSpriteImageButton NextButton;
		public UIPanel Content;

		private TutorialGameData m_CurrentTutorial;
		private int m_currentIndex;
        /// <summary>
        /// Visible tests the content panel's alpha, not the window state.
        /// </summary>
        public bool Visible { get { return Content.alpha > 0.0f; } }

		protected override void OnyxAwake()
		{
			base.OnyxAwake ();
			// Subscribed here and removed in OnyxDestroy, so any game reset closes the popup while
			// it exists.
			GameState.OnReset.Subscribe (OnGameStateReset);
		}

		protected override void OnyxDestroy()
		{
			Onyx.OnyxEventUtility.UnsubscribeSafe (GameState.OnReset, OnGameStateReset);
			base.OnyxDestroy ();
		}

		protected override void OnyxStart()
		{
			base.OnyxStart ();
			DisableButton.OnToggleStateChanged.Subscribe (OnDisableStateChanged);
			UIEventListener.Get (CloseButton).onClick += OnCloseWindow;
			BackButton.onClick += OnBack;
			NextButton.onClick += OnNext;
		}

		private void OnGameStateReset(GameState.ResetStyle resetStyle)
		{
			HideWindow ();
		}

		private void OnDisableStateChanged(UIMultiSpriteImageButton sender, bool state)
		{
			// The toggle means disable, so its state is stored inverted and saved to prefs at
			// once.
			GameState.Option.SetOption ( GameOption.BoolOption.SHOW_TUTORIALS, !state );
			GameState.Option.SaveToPrefs ();
		}

		private void OnCloseWindow(GameObject obj)
		{
			HideWindow ();
		}

		private void OnBack(GameObject obj)
		{
			// Clamped so Back on the first page stays on page 0.
			m_currentIndex = Mathf.Max ( 0, m_currentIndex-1 );
			DisplayTutorial ();
		}

		private void OnNext(GameObject obj)
		{
			m_currentIndex++;
			// Stepping past the last page closes the window instead of drawing; Hide then puts the
			// index back to 0.
			if ( m_currentIndex >= m_CurrentTutorial.Display.Length )
			{
				HideWindow ();
			}
			else
			{
				DisplayTutorial ();
			}
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate ();

			// Polled each frame so turning the option off anywhere closes an open tutorial.
			if (IsVisible && !GameState.Option.GetOption ( GameOption.BoolOption.SHOW_TUTORIALS ) )
			{
				HideWindow ();
			}
		}

		public void ShowTutorial( TutorialGameData tutorial )
		{
			// Check to see if we are in a combat that pauses the game
			if ((GameState.InCombat) && !TacticalModeManager.IsInTacticalCombat() && (Onyx.SingletonBehavior<TimeController>.Instance != null))
                Onyx.SingletonBehavior<TimeController>.Instance.IsSafePaused = true;

			// m_currentIndex is reset here as well as by Hide, so a new tutorial opens on its first page.
			m_currentIndex = 0;
			m_CurrentTutorial = tutorial;
			ShowWindow ();

			UIAudioManager.Instance.Play (Game.GameData.UIAudioEventType.TutorialShown);
			DisplayTutorial ();
		}

		protected override void Show()
		{
			// Syncs the toggle to the saved option, inverted as in OnDisableStateChanged.
			DisableButton.SetToggleState ( !GameState.Option.GetOption ( GameOption.BoolOption.SHOW_TUTORIALS ) );
			DisplayTutorial ();
		}

		public void DisplayTutorial()
		{
			if (DataObject.IsNullOrEmpty(m_CurrentTutorial) )
			{
				return;
			}

			TitleLabel.text = m_CurrentTutorial.GetTitle();
			ContentLabel.text = m_CurrentTutorial.Display[m_currentIndex].GetText();
			// A page with a movie shows the movie player and hides the image, unless
			// BackerBetaMode is on, in which case the localized image is shown.
			if ( !String.IsNullOrEmpty( m_CurrentTutorial.Display[m_currentIndex].Movie ) && !GameState.BackerBetaMode )
			{
				MiniMovie.gameObject.SetActive ( true );
				MiniMovie.SetDimensions( m_CurrentTutorial.Display[m_currentIndex].MovieRenderWidth, m_CurrentTutorial.Display[m_currentIndex].MovieRenderHeight );
				MiniMovie.SetPath( m_CurrentTutorial.Display[m_currentIndex].Movie );
				Image.gameObject.SetActive ( false );
			}
			else
			{
				Image.gameObject.SetActive ( true );
				Image.SetPath( GetLocalizedImageForDisplay( m_CurrentTutorial.Display[m_currentIndex] ) );
				MiniMovie.gameObject.SetActive ( false );

			}

			// Single-page tutorials show no counter; page index 1 of 3 reads 2/3.
			if ( m_CurrentTutorial.Display.Length > 1 )
			{
				PageLabel.text = (m_currentIndex+1)+"/"+m_CurrentTutorial.Display.Length;
			}
			else
			{
				PageLabel.text = String.Empty;
			}

			if ( m_currentIndex > 0 )
			{
				BackButton.gameObject.SetActive ( true );
			}
			else
			{
				BackButton.gameObject.SetActive ( false );
			}

			// Non-last pages and the last page get different string table entries on Next, since
			// Next on the last page closes the window.
			if ( m_currentIndex < (m_CurrentTutorial.Display.Length-1) )
			{
				NextButton.TextLabel.text = GuiStringTable.GetText( 336 );
			}
			else
			{
				NextButton.TextLabel.text = GuiStringTable.GetText( 161 );
			}
		}

		protected override bool Hide(bool forced)
		{
			m_currentIndex = 0;
			m_CurrentTutorial = TutorialGameData.Empty;

			UIAudioManager.Instance.Play (Game.GameData.UIAudioEventType.TutorialHidden);
			return base.Hide (forced);
		}

        public static string GetLocalizedImageForDisplay( TutorialDisplay display )
        {
            if ( display == null )
            {
                return String.Empty;
            }

            // Uses the current language's image when that field is set; languages without a case,
            // or with an empty field, fall back to Image_English and then to Image, so Korean with
            // no Image_Korean returns Image_English if it is set.
            switch ( StringTableManager.CurrentLanguage.EnumLanguage )
            {
                case OEICommon.Language.FRENCH:
                    if (!String.IsNullOrEmpty(display.Image_French))
                        return display.Image_French;
                    break;
                case OEICommon.Language.GERMAN:
                    if (!String.IsNullOrEmpty(display.Image_German))
                        return display.Image_German;
                    break;
                case OEICommon.Language.ITALIAN:
                    if (!String.IsNullOrEmpty(display.Image_Italian))
                        return display.Image_Italian;
                    break;
                case OEICommon.Language.KOREAN:
                    if (!String.IsNullOrEmpty(display.Image_Korean))
                        return display.Image_Korean;
                    break;
                case OEICommon.Language.POLISH:
                    if (!String.IsNullOrEmpty(display.Image_Polish))
                        return display.Image_Polish;
                    break;
                case OEICommon.Language.PORTUGUESE:
                    if (!String.IsNullOrEmpty(display.Image_Portuguese))
                        return display.Image_Portuguese;
                    break;
                case OEICommon.Language.RUSSIAN:
                    if (!String.IsNullOrEmpty(display.Image_Russian))
                        return display.Image_Russian;
                    break;
                case OEICommon.Language.SIMPLIFIED_CHINESE:
                    if (!String.IsNullOrEmpty(display.Image_Chinese))
                        return display.Image_Chinese;
                    break;
                case OEICommon.Language.SPANISH:
                    if (!String.IsNullOrEmpty(display.Image_Spanish))
                        return display.Image_Spanish;
                    break;
            }

            if ( !String.IsNullOrEmpty( display.Image_English ) )
                return display.Image_English;

            return display.Image;
        }
	}
}

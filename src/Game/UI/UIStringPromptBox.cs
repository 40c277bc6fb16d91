/*
 * A dialog window asking the player for a line of text: a title, directions and an input field,
 * with accept and cancel buttons. Accepting raises OnDialogEnd with Affirmative and
 * OnDialogAffirmative, both of which read the entered Text; cancelling raises OnDialogEnd with
 * Cancel. The prompt then closes and is destroyed.
 */
using System;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIStringPromptBox : UIHudWindow
	{
		public UIStringPromptBox()
		{
			WindowType = Game.GameData.WindowType.StringPromptBox;
		}

		public TMP_Text TitleLabel;
		public TMP_Text DirectionsLabel;
		public UIInput Input;
		public UIMultiSpriteImageButton AcceptButton;
		public UIMultiSpriteImageButton CancelButton;

		public Action<UIMessageBox.Result, UIStringPromptBox> OnDialogEnd;
		public Action<UIStringPromptBox> OnDialogAffirmative;

		private string m_text = string.Empty;
		private bool m_ended;

		/// The text the player typed.
		public string Text
		{
			get { return Input ? Input.text : m_text; }
			set { m_text = value ?? string.Empty; if (Input) Input.text = m_text; }
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			Replaceable = false;
			if (AcceptButton) AcceptButton.onClick += go => End(UIMessageBox.Result.Affirmative);
			if (CancelButton) CancelButton.onClick += go => End(UIMessageBox.Result.Cancel);
			if (Input) Input.onSubmit += s => End(UIMessageBox.Result.Affirmative);
		}

		public void SetData(string title, string text)
		{
			if (TitleLabel) TitleLabel.text = title;
			Text = text;
		}

		public void SetDirectionsText(string text)
		{
			if (DirectionsLabel) DirectionsLabel.text = text;
		}

		/// Ends the dialog with the player's answer; a dialog ends once.
		public void End(UIMessageBox.Result result)
		{
			if (m_ended)
				return;
			Notify(result);
			HideWindow(true);
			Destroy(gameObject);
		}

		private void Notify(UIMessageBox.Result result)
		{
			m_ended = true;
			if (OnDialogEnd != null)
				OnDialogEnd(result, this);
			if (result == UIMessageBox.Result.Affirmative && OnDialogAffirmative != null)
				OnDialogAffirmative(this);
		}

		/// Closing the dialog any other way answers it as cancelled.
		protected override bool Hide(bool forced)
		{
			if (!m_ended)
			{
				Notify(UIMessageBox.Result.Cancel);
				Destroy(gameObject);
			}
			return base.Hide(forced);
		}
	}
}

/*
 * A dialog window with a title, a text and one to three buttons (Ok; Accept/Cancel; Yes/No;
 * Yes/No/Cancel). The player's choice ends the dialog: OnDialogEnd gets the result, and an
 * affirmative answer also raises OnDialogAffirmative; then the box closes and is destroyed. An
 * optional checkbox, when required, must be ticked before the affirmative button answers.
 */
using System;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIMessageBox : UIHudWindow
	{
		public UIMessageBox()
		{
			WindowType = Game.GameData.WindowType.MessageBox;
		}

		public enum ButtonStyle
		{
			Ok,
			AcceptCancel,
			YesNo,
			Yes_NoCancel
		}

		public enum Result
		{
			Affirmative,
			Negative,
			Cancel
		}

		public TMP_Text TitleLabel;
		public TMP_Text TextLabel;
		public UIMultiSpriteImageButton AffirmativeButton;
		public UIMultiSpriteImageButton NegativeButton;
		public UIMultiSpriteImageButton CancelButton;
		public UIMultiSpriteImageButton CheckBox;
		public TMP_Text CheckBoxLabel;

		public Action<Result, UIMessageBox> OnDialogEnd;
		public Action<UIMessageBox> OnDialogAffirmative;

		/// Whatever the opener wants back when the dialog ends.
		public object UserData;

		private bool m_checkBoxRequired;
		private bool m_ended;

		public ButtonStyle Style { get; private set; }
		public string Title { get; private set; }
		public string Text { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			Replaceable = false;
			if (AffirmativeButton) AffirmativeButton.onClick += go => OnAffirmative();
			if (NegativeButton) NegativeButton.onClick += go => End(Result.Negative);
			if (CancelButton) CancelButton.onClick += go => End(Result.Cancel);
			if (CheckBox) CheckBox.OnToggleStateChanged.Subscribe((b, state) => UpdateButtons());
		}

		public void SetData(ButtonStyle style, string title, string text)
		{
			Style = style;
			Title = title;
			Text = text;
			if (TitleLabel) TitleLabel.text = title;
			if (TextLabel) TextLabel.text = text;
			if (NegativeButton) NegativeButton.gameObject.SetActive(style == ButtonStyle.YesNo || style == ButtonStyle.Yes_NoCancel);
			if (CancelButton) CancelButton.gameObject.SetActive(style == ButtonStyle.AcceptCancel || style == ButtonStyle.Yes_NoCancel);
			if (CheckBox) CheckBox.gameObject.SetActive(false);
			UpdateButtons();
		}

		public void SetCheckBoxLabel(int stringId)
		{
			if (CheckBox) CheckBox.gameObject.SetActive(true);
			if (CheckBoxLabel) CheckBoxLabel.text = GuiStringTable.GetText(stringId);
		}

		public void SetCheckBoxRequired(bool required)
		{
			m_checkBoxRequired = required;
			UpdateButtons();
		}

		private bool CanAffirm { get { return !m_checkBoxRequired || (CheckBox && CheckBox.ToggleState); } }

		private void UpdateButtons()
		{
			if (AffirmativeButton) AffirmativeButton.SetEnabled(CanAffirm);
		}

		private void OnAffirmative()
		{
			if (CanAffirm)
				End(Result.Affirmative);
		}

		/// Ends the dialog with the player's answer; a dialog ends once.
		public void End(Result result)
		{
			if (m_ended)
				return;
			Notify(result);
			HideWindow(true);
			Destroy(gameObject);
		}

		private void Notify(Result result)
		{
			m_ended = true;
			if (OnDialogEnd != null)
				OnDialogEnd(result, this);
			if (result == Result.Affirmative && OnDialogAffirmative != null)
				OnDialogAffirmative(this);
		}

		/// Closing the dialog any other way answers it as cancelled.
		protected override bool Hide(bool forced)
		{
			if (!m_ended)
			{
				Notify(Style == ButtonStyle.Ok ? Result.Affirmative : Result.Cancel);
				Destroy(gameObject);
			}
			return base.Hide(forced);
		}
	}
}

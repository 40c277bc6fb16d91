/*
 * The icon shown over a usable object (a door, a container, a trap...): its sprite and name at the
 * object's place on screen. Hiding is set while it fades out after being hidden; IsHovered while
 * the pointer rests on it.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UITriggerIcon : OnyxBehavior
	{
		public UISprite Icon;
		public TMP_Text NameLabel;

		public Usable Owner { get; private set; }
		public Vector3 WorldPosition { get; private set; }
		public bool Hiding { get; private set; }
		public bool IsHovered { get; private set; }
		public bool ShowName { get; private set; }

		public void Set(Vector3 worldPosition, string sprite, string displayName, Usable owner, bool showName)
		{
			WorldPosition = worldPosition;
			Owner = owner;
			ShowName = showName;
			Hiding = false;
			if (Icon) Icon.spriteName = sprite;
			if (NameLabel) NameLabel.text = showName ? displayName : string.Empty;
			gameObject.SetActive(true);
			Camera world = Camera.main, ui = UICamera.mainCamera;
			if (world && ui)
			{
				Vector3 screen = world.WorldToScreenPoint(worldPosition);
				Vector3 p = ui.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
				transform.position = new Vector3(p.x, p.y, transform.position.z);
			}
		}

		public void Hide()
		{
			Hiding = true;
			IsHovered = false;
			Owner = null;
			gameObject.SetActive(false);
		}

		private void OnHover(bool over)
		{
			IsHovered = over;
		}

		private void OnClick()
		{
			if (Owner)
				Owner.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}

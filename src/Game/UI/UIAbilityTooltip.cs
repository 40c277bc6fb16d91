/*
 * A tooltip describing abilities, items, effects or any other IAbilityTooltipContent: a title and
 * icon from the first entry, then each entry's tooltip text (for its owner, in advanced mode when
 * the options ask for it), placed beside the widget, object or world rectangle it belongs to.
 * GlobalShow and GlobalHide use the first tooltip of the UIAbilityTooltipManager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Each Show overload first fills the content through SetContent and then anchors the tooltip
	/// through LikeContext if one exists. Hide empties the content and deactivates the object.
	/// </summary>
	public class UIAbilityTooltip : OnyxBehavior
	{
		public UIWidget Background;
		public TMP_Text TitleLabel;
		public TMP_Text ContentLabel;
		public UISprite Icon;
		public UILikeContext LikeContext;
		/// <summary>
		/// This flag is passed to every entry's GetTooltipContent when the content is built.
		/// </summary>
		[Tooltip("Shows the detailed (advanced) text of each entry.")]
		public bool AdvancedMode;

		/// <summary>
		/// Holds the entries of the last Show, with nulls removed. Hide clears it.
		/// </summary>
		private readonly List<IAbilityTooltipContent> m_content = new List<IAbilityTooltipContent>();

		public GameObject Owner { get; private set; }
		public string Title { get; private set; }
		public string Text { get; private set; }

		public override void CacheComponents()
		{
			base.CacheComponents();
			// A LikeContext set in the inspector is kept; the object is searched only when none is
			// set.
			if (LikeContext == null)
				LikeContext = GetComponent<UILikeContext>();
		}

		public void Show(IUIWidget element, IEnumerable<IAbilityTooltipContent> data, IUIWidgetPivot pivot, GameObject owner)
		{
			SetContent(data, owner);
			if (LikeContext)
				LikeContext.SetAnchor(element, pivot);
		}

		/// <summary>
		/// Owner is always null on this path. The icon scale set here stays for later Shows,
		/// because no other overload resets it.
		/// </summary>
		public void Show(IUIWidget element, IEnumerable<IAbilityTooltipContent> data, IUIWidgetPivot pivot, float iconSize)
		{
			Show(element, data, pivot, null);
			if (Icon)
				Icon.transform.localScale = new Vector3(iconSize, iconSize, 1f);
		}

		public void Show(Rect world, IEnumerable<IAbilityTooltipContent> data, IUIWidgetPivot pivot, GameObject owner)
		{
			SetContent(data, owner);
			if (LikeContext)
				LikeContext.SetAnchor(null, world, pivot);
		}

		public void Show(GameObject anchor, IEnumerable<IAbilityTooltipContent> data, IUIWidgetPivot pivot, GameObject owner)
		{
			SetContent(data, owner);
			// A destroyed or null anchor passes a null transform to SetAnchor.
			if (LikeContext)
				LikeContext.SetAnchor(anchor ? anchor.transform : null, default(Rect), pivot);
		}

		private void SetContent(IEnumerable<IAbilityTooltipContent> data, GameObject owner)
		{
			m_content.Clear();
			// Nulls are filtered here so every later read of m_content is non-null. Empty data
			// still activates the tooltip, with an empty title and text.
			m_content.AddRange(data.Where(c => c != null));
			Owner = owner;
			StringBuilder text = new StringBuilder();
			foreach (IAbilityTooltipContent content in m_content)
			{
				// The separator goes only between entries, so three entries get two blank-line
				// gaps.
				if (text.Length > 0)
					text.Append("\n\n");
				text.Append(content.GetTooltipContent(owner, AdvancedMode));
			}
			// The title and icon come from the first entry alone, and the name is always asked for
			// in the Neuter gender.
			Title = m_content.Count > 0 ? m_content[0].GetName(Game.GameData.Gender.Neuter) : string.Empty;
			Text = text.ToString();
			if (TitleLabel) TitleLabel.text = Title;
			if (ContentLabel) ContentLabel.text = Text;
			if (Icon) InGameHUD.SetWidgetIcon(null, Icon, m_content.Count > 0 ? m_content[0] : null);
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			m_content.Clear();
			Owner = null;
			gameObject.SetActive(false);
		}

		public static UIAbilityTooltip GlobalShow(IUIWidget element, params IAbilityTooltipContent[] data)
		{
			// All the static helpers use the manager's tooltip 0 and return null when there is no
			// manager.
			return UIAbilityTooltipManager.Instance ? UIAbilityTooltipManager.Instance.Show(0, element, data) : null;
		}

		public static UIAbilityTooltip GlobalShow(IUIWidget element, int iconSize, IEnumerable<IAbilityTooltipContent> data)
		{
			return UIAbilityTooltipManager.Instance ? UIAbilityTooltipManager.Instance.Show(0, element, iconSize, data.ToArray()) : null;
		}

		public static UIAbilityTooltip GlobalShow(GameObject anchor, params IAbilityTooltipContent[] data)
		{
			// The anchor and rect helpers pass no owner and always use the BottomLeft pivot.
			return UIAbilityTooltipManager.Instance ? UIAbilityTooltipManager.Instance.Show(0, anchor, null, IUIWidgetPivot.BottomLeft, data) : null;
		}

		public static UIAbilityTooltip GlobalShow(Rect world, params IAbilityTooltipContent[] data)
		{
			return UIAbilityTooltipManager.Instance ? UIAbilityTooltipManager.Instance.Show(0, world, null, IUIWidgetPivot.BottomLeft, data) : null;
		}

		public static void GlobalHide()
		{
			if (UIAbilityTooltipManager.Instance)
				UIAbilityTooltipManager.Instance.Hide(0);
		}
	}
}

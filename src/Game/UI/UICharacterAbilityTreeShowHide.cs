/*
 * Hides a set of objects whenever the child UITree repositions with no active nodes. It shows them
 * again when the tree removes all its nodes or when this component is enabled.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
	public class UICharacterAbilityTreeShowHide : OnyxBehavior
	{
		private UITree m_childTree;

		[Tooltip("Will hide these objects if the child tree is empty.")]
		public GameObject[] ShowHideObjects = new GameObject[2];

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_childTree = base.gameObject.GetComponentInChildren<UITree>();
			if (m_childTree != null)
			{
				m_childTree.OnReposition.Subscribe(HandleShowHide);
				m_childTree.OnRemoveAll.Subscribe(HandleShow);
			}
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if (m_childTree != null)
			{
				m_childTree.OnReposition.Unsubscribe(HandleShowHide);
				m_childTree.OnRemoveAll.Unsubscribe(HandleShow);
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			SetActive(true);
		}

		private void SetActive(bool show)
		{
			for (int i = 0; i < ShowHideObjects.Length; i++)
			{
				ShowHideObjects[i].SetActive(show);
			}
		}

		private void HandleShow(UITree tree, GameObject treeObject)
		{
			SetActive(true);
		}

		private void HandleShowHide(UITree tree, GameObject treeObject)
		{
			SetActive(tree.ActiveChildCount > 0);
		}
	}
}

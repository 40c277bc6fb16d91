/*
 * Keeps a parent filled with copies of a template object. m_clones holds the copies by slot index,
 * and hidden copies stay in their slots to be reused rather than destroyed. Each activate or
 * deactivate step updates the empty markers, raises the added or removed event, and then rebuilds
 * dividers and placeholder slots, in that order, so each step counts the new active state.
 * Populate(n) shows slots 0 to n-1 and hides the rest, while subclasses hook InitClone and
 * DeinitClone around creating and destroying a copy. Awake hides the template, divider and
 * placeholder sources so only their copies show.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;



namespace Game.UI
{
	public class UIPopulator : OnyxBehavior
	{
		[Tooltip("The object to clone.")]
		public GameObject RootPopulatedObject;
		[Tooltip("A divider object to clone between each item.")]
		[SerializeField]
		private GameObject m_dividerObject;
		[Tooltip("The object to parent clones to, or the parent of the Root Populated Object if not set.")]
		public GameObject ParentObject;
		[Tooltip("(Optional) An object to enable if there are no active children.")]
		[SerializeField]
		private GameObject m_enableIfEmpty;
		[Tooltip("(Optional) An object to disable if there are no active children.")]
		[SerializeField]
		private GameObject m_disableIfEmpty;
		[Tooltip("If the populator has less than this many elements, populates the Placeholder Populated Object up to this count.")]
		[SerializeField]
		private int m_minimumCount = 0;
		[Tooltip("Object to populate in unfilled slots up to the Minimum Count.")]
		[SerializeField]
		private GameObject m_placeholderPopulatedObject = null;

		/// <summary>
		/// Entries can be null gaps left by AddClone padding, so every reader tests an entry before
		/// using it.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		protected List<GameObject> m_clones = new List<GameObject>();
		[SerializeField]
		[HideInInspector]
		private List<GameObject> m_placeholderClones = new List<GameObject>();
		[SerializeField]
		[HideInInspector]
		protected List<GameObject> m_dividerClones = new List<GameObject>();
		public OnyxEvent<UIPopulator, GameObject> OnChildAdded = new OnyxEvent<UIPopulator, GameObject>();
		public OnyxEvent<UIPopulator, GameObject> OnChildRemoved = new OnyxEvent<UIPopulator, GameObject>();
		/// <summary>
		/// Suppresses only the enable-if-empty object; the disable-if-empty object ignores this
		/// flag.
		/// </summary>
		private bool m_emptyObjectEnabled = true;

		public bool HasDividers
		{
			get { return m_dividerObject != null; }
		}

		public bool EmptyObjectEnabled
		{
			get { return m_emptyObjectEnabled; }
			set
			{
				m_emptyObjectEnabled = value;
				UpdateEmptyObject();
			}
		}

		public IEnumerable<GameObject> ActiveChildren
		{
			get
			{
				// Skips null gaps and hidden copies that are waiting for reuse.
				for (int i = 0; i < m_clones.Count; ++i)
				{
					if (m_clones[i] && m_clones[i].activeSelf)
					{
						yield return m_clones[i];
					}
				}
			}
		}

		public int ActiveChildCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < m_clones.Count; ++i)
				{
					if (m_clones[i] && m_clones[i].activeSelf)
					{
						count++;
					}
				}
				return count;
			}
		}

		public bool IsEmpty
		{
			// Counts every slot, skipping null gaps and hidden copies.
			get { return ActiveChildCount == 0; }
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			Init();

			// Runs after Init so that ParentObject is first taken from the template's parent; the
			// template stays as a hidden sibling of its copies.
			RootPopulatedObject.SetActive(false);
			if (m_dividerObject != null)
			{
				m_dividerObject.SetActive(false);
			}
			if (m_placeholderPopulatedObject != null)
			{
				m_placeholderPopulatedObject.SetActive(false);
			}
		}

		protected virtual void Init()
		{
			// Fills ParentObject only when it is unset, so an inspector value wins and later calls
			// from Populate change nothing.
			if(ParentObject == null && RootPopulatedObject && RootPopulatedObject.transform.parent)
			{
				ParentObject = RootPopulatedObject.transform.parent.gameObject;
			}
			UpdateEmptyObject();
		}

		private void UpdateEmptyObject()
		{
			if(m_enableIfEmpty != null)
			{
				// With 0 active children and the flag true this shows the marker; any active child
				// hides it.
				m_enableIfEmpty.SetActive(m_emptyObjectEnabled && ActiveChildCount == 0);
			}
			if (m_disableIfEmpty != null)
			{
				m_disableIfEmpty.SetActive(ActiveChildCount != 0);
			}
		}

		protected virtual void InitClone(GameObject clone)
		{ }

		protected virtual void DeinitClone(GameObject clone)
		{ }

		public void Populate(int items = 0)
		{
			Init();
			int index = 0;
			for (; index < items; index++)
			{
				ActivateClone(index);
			}
			// Hides the tail without destroying it, so Populate(5) after Populate(8) leaves slots
			// 5 to 7 hidden for reuse.
			for (; index < m_clones.Count; index++)
			{
				DeactivateClone(index);
			}			
		}

		public void ClearClones()
		{
			Populate(0);
		}

		public T ActivateClone<T>() where T : class
		{
			GameObject clone = ActivateClone();
			T cloneComponent = clone.GetComponent<T>();
			if(cloneComponent == null)
			{
				// Throws here, while the indexed overload below passes GetComponent's result
				// through unchecked.
				throw new InvalidInspectorObjectException("RootPopulatedObject", this, "does not have a '" + typeof(T).Name + "' component");
			}
			return cloneComponent;		
		}

		public GameObject ActivateClone()
		{
			// Reuses the lowest hidden slot and appends at the end only when no hidden copy
			// exists.
			for (int i = 0; i < m_clones.Count; ++i)
			{
				if (m_clones[i] && !m_clones[i].activeSelf)
				{
					return ActivateClone(i);
				}
			}
			return ActivateClone(m_clones.Count);
		}

		public T ActivateClone<T>(int index) where T : class
		{
			return ActivateClone(index).GetComponent<T>();
		}

		public virtual GameObject ActivateClone(int index)
		{
			GameObject clone;
			bool added;
			if (index < m_clones.Count && m_clones[index] != null)
			{
				clone = m_clones[index];
				// Reactivating an already active slot leaves added false, so OnChildAdded is not
				// raised twice.
				added = !clone.activeSelf;
			}
			else
			{
				clone = AddClone(index, RootPopulatedObject, ParentObject);
				added = true;
			}

			if (clone)
			{
				clone.SetActive(true);
			}
			// Markers update before the event so listeners see the new empty state; dividers and
			// placeholders follow because both count active children.
			UpdateEmptyObject();
			if (added)
			{
				OnChildAdded.Trigger(this, clone);
			}
			UpdateDividers();
			UpdatePlaceholderObjects();

			return clone;
		}

		protected virtual GameObject DeactivateClone(int index)
		{
			if (index < m_clones.Count && m_clones[index] != null)
			{
				// OnChildRemoved fires only if this copy was active, like ActivateClone's added
				// flag.
				bool removed = m_clones[index].activeSelf;
				m_clones[index].SetActive(false);
				UpdateEmptyObject();
				if (removed)
				{
					OnChildRemoved.Trigger(this, m_clones[index]);
				}
				UpdateDividers();
				UpdatePlaceholderObjects();
				return m_clones[index];
			}
			return null;
		}

		public GameObject GetClone(int index)
		{
			// Past the end this returns null, and an entry inside the list can also be a null gap.
			return index < m_clones.Count ? m_clones[index] : null;
		}

		protected void RemoveClone(int index)
		{
			if (index < m_clones.Count && m_clones[index] != null)
			{
				// Deactivates first so the event and the counts run while the copy is still
				// listed, then destroys it and removes the entry, shifting later indices down by
				// one.
				DeactivateClone(index);
				DeinitClone(m_clones[index]);
                ResourceManager.DestroyGameObject(m_clones[index]);
				m_clones.RemoveAt(index);
			}
		}

		private GameObject AddClone(int index, GameObject prefab, GameObject parent)
		{
			GameObject clone = GameObject.Instantiate(prefab, parent.transform);
			clone.layer = parent.layer;
			// Appends the slot index in three digits, so index 7 adds "007" to the instantiated
			// name.
			clone.name = clone.name + index.ToStringInvariant("D3");

			// Pads with nulls so Insert is valid: index 4 on a list of 2 adds nulls at 2 and 3,
			// then inserts at 4.
			while (m_clones.Count < index)
			{
				m_clones.Add(null);
			}

			// The hook runs before insertion, so the copy is not yet in m_clones.
			InitClone(clone);
			if (index < m_clones.Count)
			{
				m_clones[index] = clone;
			}
			else
			{
				m_clones.Insert(index, clone);
			}
			return clone;
		}

		public int GetCloneIndex(GameObject gameObject)
		{
			return m_clones.IndexOf(gameObject);
		}

		public bool IsCloneLast(GameObject gameObject)
		{
			// Scans from the end for the last active copy and returns false when none is active.
			for (int i = m_clones.Count - 1; i >= 0; --i)
			{
				if (m_clones[i] && m_clones[i].activeSelf)
				{
					return m_clones[i] == gameObject;
				}
			}
			return false;
		}

		private void UpdateDividers()
		{
			int itemCount = ActiveChildCount;
			if (HasDividers)
			{
				int i = 0;
				// Uses one divider fewer than the active items, so 4 items need 3 dividers.
				for (; i < itemCount - 1; i++)
				{
					if (m_dividerClones.Count <= i)
					{
						GameObject dividerClone = GameObject.Instantiate(m_dividerObject, ParentObject.transform);
						// Divider i goes to sibling i*2+3, so dividers 0, 1 and 2 land at 3, 5 and
						// 7, one position apart.
						dividerClone.transform.SetSiblingIndex(i * 2 + 3);
						dividerClone.layer = ParentObject.layer;
						dividerClone.name = dividerClone.name + i.ToStringInvariant("D3");

						m_dividerClones.Add(dividerClone);
					}
					m_dividerClones[i].SetActive(true);
				}
				// Surplus dividers are hidden, not destroyed, and are reused when items return.
				for (; i < m_dividerClones.Count; i++)
				{
					m_dividerClones[i].SetActive(false);
				}
			}
			if(ParentObject != null)
			{
				// The grid is repositioned even when there are no dividers, so every show or hide
				// reflows the layout.
				UIGrid grid = ComponentUtils.GetComponentUnlikely<UIGrid>(ParentObject);
				if (grid != null)
				{
					grid.Reposition();
				}
			}
		}

		private void UpdatePlaceholderObjects()
		{
			if(m_placeholderPopulatedObject == null)
			{
				return;
			}

			int clonesActivated = 0;
			// Fills from the active count up to m_minimumCount, so 2 active with a minimum of 5
			// shows three placeholders, and at or above the minimum none show.
			for (int i = ActiveChildCount; i < m_minimumCount; i++)
			{
				GameObject cloneObj;
				if (clonesActivated >= m_placeholderClones.Count)
				{
					cloneObj = GameObject.Instantiate(m_placeholderPopulatedObject, ParentObject.transform);
					cloneObj.layer = ParentObject.layer;
					cloneObj.name = "ZZZZ" + cloneObj.name;

					m_placeholderClones.Add(cloneObj);
				}
				else
				{
					cloneObj = m_placeholderClones[clonesActivated];
				}
				// Each pass moves placeholders to the end so they follow any copies created since.
				cloneObj.transform.SetAsLastSibling();
				cloneObj.SetActive(true);
				clonesActivated++;
			}

			// Placeholders past the number used are hidden for later reuse.
			for (int i = clonesActivated; i < m_placeholderClones.Count; i++)
			{
				m_placeholderClones[i].SetActive(false);
			}
		}
	}
}

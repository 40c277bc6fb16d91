/*
 * Short notes over a container naming the items taken from it automatically; several notes for
 * one container stack upwards by their index.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UILootTooltipManager : SingletonBehavior<UILootTooltipManager>
	{
		public class LootTip
		{
			public ItemGameData Item;
			public GameObject Container;
			public int Quantity;
			public int StackIndex;
			public float EndTime;
		}

		public float Duration = 3f;

		private readonly List<LootTip> m_tips = new List<LootTip>();

		public void ShowTip(ItemGameData item, GameObject container, int quantity, int stackIndex)
		{
			m_tips.Add(new LootTip { Item = item, Container = container, Quantity = quantity, StackIndex = stackIndex, EndTime = Time.unscaledTime + Duration });
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			m_tips.RemoveAll(t => t.EndTime <= Time.unscaledTime || t.Container == null);
		}
	}
}

/*
 * A serializable cyclopedia entry whose localized title is its tree-list label. It carries body
 * text, a note and an image.
 */
using Game.UI;
using System;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class CyclopediaEntry : ITreeListContent
	{
		public DatabaseString Title = new DatabaseString(StringTableType.Cyclopedia);

		public DatabaseString Text = new DatabaseString(StringTableType.Cyclopedia);

		public string DesignerNote;

		public Texture2D Image;


        public bool IsVisible()
        {
            // Always true, so the category's filter only skips null entries.
            return true;
        }

        public string GetTreeListDisplayName()
        {
            return Title.GetText();
        }
    }
}

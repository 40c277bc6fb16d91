/*
 * Singleton HUD window whose only state is one dynamically loaded texture reference.
 */
using Game;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	public class UIQuestAssetWindow : UISingletonHudWindow<UIQuestAssetWindow>
	{
		public UIDynamicLoadTexture Texture;
	}
}

/*
 * Pairs a collider icon type with normal and active sprite names from the transition icon atlas.
 */
using System;

namespace Game {
	[Serializable]
	public class ColliderIconData {
		public ColliderIconType Type;

		[SpriteProperty("Assets/GUI/TransitionIcons/TransitionIconsAtlas.prefab")]
		public string Icon;

		[SpriteProperty("Assets/GUI/TransitionIcons/TransitionIconsAtlas.prefab")]
		public string IconActive;
	}
}

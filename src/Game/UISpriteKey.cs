/*
 * Identifies a sprite by its name plus either a fixed atlas or an atlas type, which is looked up
 * through the atlas manager whenever Atlas is read. Copying to a UISprite writes the resolved
 * atlas and uses a fallback sprite name when the key doesn't resolve to a sprite.
 */
using UnityEngine;

namespace Game
{
	[System.Serializable]
	public struct SpriteKey
	{
		public string	SpriteName;
		[SerializeField]
		private UIAtlas	m_atlas;
		public Game.UI.AtlasType	AtlasType;

		public static readonly SpriteKey Empty = default(SpriteKey);

		public SpriteKey( Game.UI.AtlasType atlasType, string sprite )
		{
			m_atlas		= null;
			AtlasType	= atlasType;
			SpriteName	= sprite;
		}

		public SpriteKey( UIAtlas atlas, string sprite )
		{
			m_atlas		= atlas;
			AtlasType	= Game.UI.AtlasType.None;
			SpriteName	= sprite;
		}

		public UIAtlas	Atlas
		{
			get
			{
				// An atlas type of None means the stored atlas is used; any other type ignores
				// m_atlas and asks the manager.
				switch ( AtlasType )
				{
					case Game.UI.AtlasType.None:
					{
						return m_atlas;
					}
					default:
					{
						return Onyx.SingletonBehavior< Game.UI.UIAtlasManager >.Instance.GetAtlas( AtlasType );
					}
				}
			}
		}

		public bool IsEmpty
		{
			// IsEmpty ignores SpriteName, so a key with a name but no atlas or type still counts
			// as empty.
			get { return m_atlas == null && AtlasType == Game.UI.AtlasType.None; }
		}

		public bool IsValid
		{
			get { return ( Atlas != null ) && ( Atlas.GetSprite( SpriteName ) != null ); }
		}

		public void		CopyDataToSprite( UISprite sprite )
		{
			if ( sprite != null )
			{
				sprite.atlas		= this.Atlas;
				// The atlas is copied even when the key is invalid; only the sprite name falls
				// back.
				sprite.spriteName	= ( IsValid == false ) ? "missing_icon" : this.SpriteName;
			}
		}

		public void		GetDataFromSprite( UISprite sprite )
		{
			this.SpriteName		= sprite.spriteName;
			this.m_atlas		= sprite.atlas;
			// Clearing the type makes the copied atlas the one that Atlas returns.
			this.AtlasType		= Game.UI.AtlasType.None;
		}

		public string GetInlineTag()
		{
			return TextTagging.CreateSpriteTag( this );
		}

		public string GetInlineTagTinted()
		{
			return TextTagging.CreateTintedSpriteTag( this );
		}
	}
	
	[System.AttributeUsage( System.AttributeTargets.Field )]
	public sealed class SpritePropertyAttribute : PropertyAttribute
	{
		public readonly string AtlasAssetPath;

		public SpritePropertyAttribute( string atlasAssetPath )
		{
			AtlasAssetPath = atlasAssetPath;
		}
	}

} // Game

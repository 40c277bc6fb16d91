/*
 * Asset holding settings for landmass generation: a render settings reference, shallows and
 * inner-glow widths in pixels, and terrain types that each carry tagged texture subtypes. Tag
 * lookups turn a type or subtype tag into its array index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	using Onyx;

	public class WorldMapLandmassGeneratorSettings : ScriptableObject
	{
		[Tooltip("Reference to the render settings object.")]
		public WorldMapRenderSettings RenderSettings;

		[Tooltip("The width of the island shallows, in pixels. Changing requires a reimport of all island textures.")]
		public int ShallowsSizePixels;

		[Tooltip("The width of the inner glow texture, in pixels. Changing requires a reimport of all island textures.")]
		public int InnerGlowSizePixels;

		[Tooltip("List of all terrain types that can be used. Reordering requires a reimport of all island textures.")]
		public TerrainType[] TerrainTypes;

		[Serializable]
		public class TerrainType
		{
			public string Tag;
			public TerrainSubtype[] Subtypes;
		}

		[Serializable]
		public class TerrainSubtype
		{
			public string Tag;
			public Texture2D Texture;
		}

		public int TypeCount
		{
			get { return TerrainTypes.Length; }
		}

		public int SubtypeCount
		{
			// The subtype count and subtype lookups read only the first terrain type, so an empty
			// TerrainTypes array makes them throw.
			get { return TerrainTypes[0].Subtypes.Length; }
		}

		public int GetTerrainTypeIndexForTag(string tag)
		{
			for(int i = 0; i < TerrainTypes.Length; i++)
			{
				// Returns the first matching index, or -1 when no tag matches.
				if(StringUtility.EqualOrdinal(TerrainTypes[i].Tag, tag, true))
				{
					return i;
				}
			}

			return -1;
		}

		public int GetTerrainSubtypeIndexForTag(string tag)
		{
			for(int i = 0; i < TerrainTypes[0].Subtypes.Length; i++)
			{
				if(StringUtility.EqualOrdinal(TerrainTypes[0].Subtypes[i].Tag, tag, true))
				{
					return i;
				}
			}

			return -1;
		}
	}
}

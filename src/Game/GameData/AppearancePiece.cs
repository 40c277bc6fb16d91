/*
 * Describes one piece of a character's appearance: JSON gives only the path of its model visual
 * data, which is loaded from resources on first read and cached. The copy constructor carries over
 * the path and the two override fields but not the cached data, so a copy loads its own.
 * GetModelFileName asks that data for the model matching the appearance's gender and detail level.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AppearancePiece : GameDataStructure
	{
		public const string CHARACTER_PATH = "Assets/Art/Character/";
		public static readonly Guid TypeID = new Guid("0e6a3c1d-7b52-4f08-a9d4-3c81e5f27b96");

		public AppearancePiece()
		{
		}

		/// <summary>A piece worn on the given body part, showing the model the source data names.</summary>
		public AppearancePiece(AppearancePiece source, AppearancePieceType bodyPiece)
		{
			if (source != null)
			{
				ModelVisualDataPath = source.ModelVisualDataPath;
				specialOverride = source.specialOverride;
				UseExactModelName = source.UseExactModelName;
			}
			this.bodyPiece = bodyPiece;
		}

		public string ModelVisualDataPath { get; private set; }
		/// <summary>
		/// For a path such as Art/Hat.asset this gives Hat; a null or empty path gives an empty
		/// string rather than null.
		/// </summary>
		public string ModelVisualDataName { get { return string.IsNullOrEmpty(ModelVisualDataPath) ? string.Empty : System.IO.Path.GetFileNameWithoutExtension(ModelVisualDataPath); } }

		public AppearancePieceType bodyPiece;
		public string specialOverride;
		public bool UseExactModelName;

		private CharacterModelVisualData m_modelVisualData;

		/// <summary>The model data at ModelVisualDataPath, loaded on first use; null where there is none.</summary>
		public CharacterModelVisualData modelVisualData
		{
			get
			{
				// A load that returns null or another type leaves the cache null, so the next read
				// tries the load again.
				if (m_modelVisualData == null && !string.IsNullOrEmpty(ModelVisualDataPath))
					m_modelVisualData = ResourceManager.LoadAsset(ModelVisualDataPath, AssetBundleHint.Characters, false) as CharacterModelVisualData;
				return m_modelVisualData;
			}
			set { m_modelVisualData = value; }
		}

		/// <summary>The file name, without folder or extension, of the model this piece shows on the character.</summary>
		public string GetModelFileName(NPCAppearance appearance, bool useLowPoly)
		{
			CharacterModelVisualData data = modelVisualData;
			// With no appearance the model is looked up for Gender.Neuter.
			string model = data != null ? data.GetModel(appearance != null ? appearance.gender : Gender.Neuter, useLowPoly) : null;
			return string.IsNullOrEmpty(model) ? string.Empty : System.IO.Path.GetFileNameWithoutExtension(model);
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("ModelVisualDataPath"))
					{
						// Only this key is read; bodyPiece, specialOverride and UseExactModelName
						// keep their values from construction.
						ModelVisualDataPath = jsonReader.ReadAsString();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}

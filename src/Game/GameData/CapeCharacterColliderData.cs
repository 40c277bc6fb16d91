/*
 * Describes one collider placed on a character for cape interaction: a name, a transform
 * (position, rotation, scale), the collider's own center, radius, height and axis, and the bone it
 * attaches to. BodyTypeCapeCharacterColliders holds arrays of these, one array per race and
 * gender.
 */
using UnityEngine;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class CapeCharacterColliderData : Onyx.GameDataStructure
	{
		public CapeCharacterColliderData()
		{
		}

		public string ColliderName
		{
			get;
			private set;
		}

		public Vector3 Position
		{
			get;
			private set;
		}

		public Vector3 Rotation
		{
			get;
			private set;
		}

		public Vector3 Scale
		{
			get;
			private set;
		}

		public Vector3 ColliderCenter
		{
			get;
			private set;
		}

		public float Radius
		{
			get;
			private set;
		}

		public float Height
		{
			get;
			private set;
		}

		public Game.GameData.CoordinateAxis Direction
		{
			get;
			private set;
		}

		public string AttachmentBoneName
		{
			get;
			private set;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("ColliderName"))
					{
						this.ColliderName = jsonReader.ReadAsString();
					}
					else if (text.Equals("Position"))
					{
						// Each Vector3 field is read by Onyx.GameDataObject.ParseVector3 from the
						// tokens that follow its property name.
						this.Position = Onyx.GameDataObject.ParseVector3(jsonReader);
					}
					else if (text.Equals("Rotation"))
					{
						this.Rotation = Onyx.GameDataObject.ParseVector3(jsonReader);
					}
					else if (text.Equals("Scale"))
					{
						this.Scale = Onyx.GameDataObject.ParseVector3(jsonReader);
					}
					else if (text.Equals("ColliderCenter"))
					{
						this.ColliderCenter = Onyx.GameDataObject.ParseVector3(jsonReader);
					}
					else if (text.Equals("Radius"))
					{
						// Radius and Height are read as decimals and narrowed to float.
						this.Radius = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("Height"))
					{
						this.Height = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("Direction"))
					{
						// Direction must be a CoordinateAxis member name, or Enum.Parse throws
						// ArgumentException.
						this.Direction = (Game.GameData.CoordinateAxis)(System.Enum.Parse(typeof(Game.GameData.CoordinateAxis), jsonReader.ReadAsString()));
					}
					else if (text.Equals("AttachmentBoneName"))
					{
						// Only the bone's name is stored; no bone lookup happens during parsing.
						this.AttachmentBoneName = jsonReader.ReadAsString();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}

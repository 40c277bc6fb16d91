using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;
using System.IO;

namespace Game.GameData
{
	/// <summary>
	/// Contains information about a character controller and its attack timing for the AttackVariationGameData.
	/// </summary>
	public class AttackVariationHitTimeEntry : GameDataStructure
	{
		private string m_controllerName = string.Empty;
		private int m_controllerNameHash = -1;

		public AttackVariationHitTimeEntry()
		{
		}

		public string Controller { get; private set; }
		public bool DoNotAutomaticallyCalculate { get; private set; }
		public float PreHitDuration { get; private set; }
		public bool SupportsLooping { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Controller"))
					{
						Controller = jsonReader.ReadAsString();
					}
					else if (key.Equals("DoNotAutomaticallyCalculate"))
					{
						DoNotAutomaticallyCalculate = bool.Parse(jsonReader.ReadAsString());
					}
					else if (key.Equals("PreHitDuration"))
					{
						PreHitDuration = (float)jsonReader.ReadAsDecimal();
					}
					else if (key.Equals("SupportsLooping"))
					{
						SupportsLooping = bool.Parse(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
		/// <summary>
		/// Gets the controller name without the extension.
		/// </summary>
		public string ControllerName
		{
			get
			{
				if (string.IsNullOrEmpty(m_controllerName))
				{
					m_controllerName = Path.GetFileNameWithoutExtension(Controller);
				}

				return m_controllerName;
			}
		}

		/// <summary>
		/// Converts the controller name to a hash. Important for runtime performance.
		/// </summary>
		/// <remarks>Performance is important for AI</remarks>
		public int ControllerNameHash
		{
			get
			{
				if (m_controllerNameHash == -1)
				{
					string controllerName = ControllerName;
					if (!string.IsNullOrEmpty(controllerName))
					{
						m_controllerNameHash = UnityEngine.Animator.StringToHash(controllerName);
					}
				}

				return m_controllerNameHash;
			}
		}
	}
}

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class ShipCrewPersonalityGameData : Onyx.GameDataObject
	{
		#region IGameDataObject Implementation
		public const string DataTypeID = "4ae4504a-78c7-4fa0-b5b4-c2575cc7c58d";

		public const string BundleName = "ships";

		/// <summary>
		/// Static instance of an 'empty' version of the associated data class.
		/// </summary>
		private static ShipCrewPersonalityGameData s_empty;

		/// <summary>
		/// Gets or sets the cached property for when there is no data type or subtype found.
		/// </summary>
		/// <value>
		/// The cached instance of an empty version of this data class.
		/// </value>
		public static ShipCrewPersonalityGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipCrewPersonalityGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}
		#endregion

		#region Data Properties
		/// <summary>
		/// Gets or sets the ShipCrewPersonalityComponent component for this data type.
		/// </summary>
		public ShipCrewPersonalityComponent ShipCrewPersonalityComponent { get; private set; }

		/// <summary>
		/// Gets the displayName property for the <see cref="ShipCrewPersonalityComponent"/> component.
		/// </summary>
		public int DisplayName
		{
			get
			{
				return ShipCrewPersonalityComponent.DisplayName;
			}
		}

		/// <summary>
		/// Gets the display name for the current language.
		/// </summary>
		public string GetDisplayName()
		{
			return ShipCrewPersonalityComponent.GetDisplayName();
		}

		/// <summary>
		/// Gets the display name for the current language and gender.
		/// </summary>
		/// <param name="gender">The gender.</param>
		public string GetDisplayName(Gender gender)
		{
			return ShipCrewPersonalityComponent.GetDisplayName(gender);
		}

		/// <summary>
		/// Gets the icon property for the <see cref="ShipCrewPersonalityComponent"/> component.
		/// </summary>
		public string Icon
		{
			get
			{
				return ShipCrewPersonalityComponent.Icon;
			}
		}

		/// <summary>
		/// Gets the disqualifyAsSpeaker property for the <see cref="ShipCrewPersonalityComponent"/> component.
		/// </summary>
		public bool DisqualifyAsSpeaker
		{
			get
			{
				return ShipCrewPersonalityComponent.DisqualifyAsSpeaker;
			}
		}

		/// <summary>
		/// Assigns the component links for this data object.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ShipCrewPersonalityComponent = GetComponent(typeof(ShipCrewPersonalityComponent)) as ShipCrewPersonalityComponent;
			if (ShipCrewPersonalityComponent == null)
			{
				ShipCrewPersonalityComponent = Game.GameData.ShipCrewPersonalityComponent.Empty;
			}
		}
		#endregion
	}
}

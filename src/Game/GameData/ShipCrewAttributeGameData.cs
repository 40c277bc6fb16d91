/*
 * Game data for a ship crew attribute. It exposes the attribute's type, an integer DisplayName and
 * display-name text, all read from a ShipCrewAttributeComponent. AssignComponentLinks sets that
 * component, using its Empty when none is found. Empty supplies a placeholder of this type that is
 * created once.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class ShipCrewAttributeGameData : GameDataObject 
	{
		public const string DataTypeID = "b91e8346-1401-4b81-a421-372f57dad1aa";
		public const string BundleName = "ships";

		private static ShipCrewAttributeGameData s_empty;

		public ShipCrewAttributeGameData() : base() { }

		/// <summary>
		/// Created and initialised with InitEmptyGameDataObject on first access, then returned
		/// unchanged on every later access.
		/// </summary>
		public static ShipCrewAttributeGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipCrewAttributeGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// Only AssignComponentLinks sets this, so it must run before the properties below are
		/// read.
		/// </summary>
		public ShipCrewAttributeComponent ShipCrewAttributeComponent { get; private set; }
		public ShipCrewAttribute Type
		{
			get
			{
				return ShipCrewAttributeComponent.Type;
			}
		}
		/// <summary>
		/// An integer, separate from the text that GetDisplayName returns.
		/// </summary>
		public Int32 DisplayName
		{
			get
			{
				return ShipCrewAttributeComponent.DisplayName;
			}
		}
		public String GetDisplayName()
		{
			return ShipCrewAttributeComponent.GetDisplayName();
		}
		public String GetDisplayName(Gender gender)
		{
			return ShipCrewAttributeComponent.GetDisplayName(gender);
		}

		/// <summary>
		/// Base linking runs first. A missing or wrong-typed component falls back to
		/// ShipCrewAttributeComponent.Empty.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShipCrewAttributeComponent = GetComponent(typeof(ShipCrewAttributeComponent)) as ShipCrewAttributeComponent;
			if (this.ShipCrewAttributeComponent == null)
			{
				this.ShipCrewAttributeComponent = Game.GameData.ShipCrewAttributeComponent.Empty;
			}

		}
	}
} // namespace Game.GameData

using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipCrewJobGameDataReference : GameDataReference
	{
		public ShipCrewJobGameDataReference()
		{
		}

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		/// <summary>
		/// The cached instance of the <see cref="ShipCrewJobGameData"/>. Do not set this directly, instead use the Data property.
		/// </summary>
		private ShipCrewJobGameData m_data;

		/// <summary>
		/// Gets the cached instance of the data object. Use this to access the data in this class.
		/// </summary>
		/// <value>
		/// The cached instance of the <see cref="ShipCrewJobGameData"/>.
		/// </value>
		public ShipCrewJobGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				AssignReference();
				return m_data;
			}
		}

		/// <summary>
		/// Assigns the associated game data object to this reference, if we have an ID for it
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as ShipCrewJobGameData;
			if (m_data == null)
			{
				m_data = ShipCrewJobGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public ShipCrewJob ShipCrewJob
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShipCrewJob;
				}

				AssignReference();
				return m_data.ShipCrewJob;
			}
		}

		public ShipCrewJobType Type
		{
			get
			{
				return ShipCrewJob.Type;
			}
		}

		public ShipLocation Location
		{
			get
			{
				return ShipCrewJob.Location;
			}
		}

		public int JobName
		{
			get
			{
				return ShipCrewJob.JobName;
			}
		}

		public string GetJobName()
		{
			return ShipCrewJob.GetJobName();
		}

		public string GetJobName(Gender gender)
		{
			return ShipCrewJob.GetJobName(gender);
		}

		public string Icon
		{
			get
			{
				return ShipCrewJob.Icon;
			}
		}

		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("97921cb9-21cc-4573-bf1c-a2f7a2761012")};
	}
}

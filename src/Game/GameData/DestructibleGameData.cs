/*
 * Exposes a destructible object's settings from the "characters" bundle: hit and death effects,
 * sigil, radius and AI targetability. Each value is forwarded from a DestructibleComponent. A
 * serializable reference resolves an ID to this data, calling AssignReference only while m_data is
 * null, so the lookup happens once and later reads use the cached object.
 */
using Onyx;
using System;

namespace Game.GameData
{
	public class DestructibleGameData : GameDataObject
	{
		public new const string DataTypeID = "3508cf28-8ee3-4b62-b2a3-8246a242c295";

		public new const string BundleName = "characters";

		private static DestructibleGameData s_empty;

		public new static DestructibleGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DestructibleGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public DestructibleComponent DestructibleComponent
		{
			get;
			private set;
		}

		public DestructibleEffects[] HitEffects => DestructibleComponent.HitEffects;

		public DestructibleEffects[] DeathEffects => DestructibleComponent.DeathEffects;

		public SigilGameData Sigil => DestructibleComponent.Sigil;

		public Guid SigilID => DestructibleComponent.SigilID;

		public float Radius => DestructibleComponent.Radius;

		public bool IsAITargetable => DestructibleComponent.IsAITargetable;

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// A missing component is replaced by the component type's Empty instance. Until this
			// runs, the component is null and each forwarder, such as Radius, would throw.
			DestructibleComponent = (GetComponent(typeof(DestructibleComponent)) as DestructibleComponent);
			if (DestructibleComponent == null)
			{
				DestructibleComponent = Game.GameData.DestructibleComponent.Empty;
			}
		}
	}
	[Serializable]
	public class DestructibleGameDataReference : GameDataReference
	{
		private DestructibleGameData m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("3508cf28-8ee3-4b62-b2a3-8246a242c295")
		};

		public DestructibleGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				// After AssignReference, m_data holds either the object that was looked up or
				// DestructibleGameData.Empty, so this returns a non-null value.
				AssignReference();
				return m_data;
			}
		}

		public DestructibleComponent DestructibleComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.DestructibleComponent;
				}
				AssignReference();
				return m_data.DestructibleComponent;
			}
		}

		public DestructibleEffects[] HitEffects => DestructibleComponent.HitEffects;

		public DestructibleEffects[] DeathEffects => DestructibleComponent.DeathEffects;

		public SigilGameData Sigil => DestructibleComponent.Sigil;

		public Guid SigilID => DestructibleComponent.SigilID;

		public float Radius => DestructibleComponent.Radius;

		public bool IsAITargetable => DestructibleComponent.IsAITargetable;

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			m_data = (ResourceManager.GetGameDataObject(ID) as DestructibleGameData);
			if (m_data == null)
			{
				m_data = DestructibleGameData.Empty;
				// The ID is reset to Guid.Empty only during play, so the reference no longer
				// points at the unresolved ID. Lookups at edit time leave the serialized ID as it
				// was.
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}
	}
}

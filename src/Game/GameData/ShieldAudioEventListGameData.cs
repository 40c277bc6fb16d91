/*
 * Audio event list data for shields. On top of AudioEventListGameData it reads three event-name
 * strings from a ShieldAudioEventListComponent, which AssignComponentLinks either finds or
 * replaces with that component's Empty. Empty provides a placeholder of this type that is created
 * on first use and then shared.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class ShieldAudioEventListGameData : AudioEventListGameData 
	{
		public const string DataTypeID = "24529ab9-3ea6-47a2-a28a-2574a07290b4";
		public const string BundleName = "audio";

		/// <summary>
		/// Backing field for Empty, filled on the first read only.
		/// </summary>
		private static ShieldAudioEventListGameData s_empty;

		public ShieldAudioEventListGameData() : base() { }

		public static ShieldAudioEventListGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShieldAudioEventListGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public ShieldAudioEventListComponent ShieldAudioEventListComponent { get; private set; }
		/// <summary>
		/// The event strings come straight from the component. With the Empty component they are
		/// whatever that object holds.
		/// </summary>
		public String SwitchAudioEvent
		{
			get
			{
				return ShieldAudioEventListComponent.SwitchAudioEvent;
			}
		}
		public String EquipAudioEvent
		{
			get
			{
				return ShieldAudioEventListComponent.EquipAudioEvent;
			}
		}
		public String HolsterAudioEvent
		{
			get
			{
				return ShieldAudioEventListComponent.HolsterAudioEvent;
			}
		}

		/// <summary>
		/// Base linking runs before the shield component is looked up. A missing component falls
		/// back to ShieldAudioEventListComponent.Empty.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShieldAudioEventListComponent = GetComponent(typeof(ShieldAudioEventListComponent)) as ShieldAudioEventListComponent;
			if (this.ShieldAudioEventListComponent == null)
			{
				this.ShieldAudioEventListComponent = Game.GameData.ShieldAudioEventListComponent.Empty;
			}

		}
	}
} // namespace Game.GameData

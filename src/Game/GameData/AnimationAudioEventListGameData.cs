/*
 * Audio event list data object that adds footstep, foley, animation AI and animation audio
 * component slots on top of AudioEventListGameData. Each slot is exposed as an event array.
 * AssignComponentLinks must run before those arrays are read, because they dereference the
 * component properties that it fills. It lets the base class link its own components first. Then
 * it looks up each of the four components by type and substitutes that component type's Empty when
 * the object lacks it.
 */
using Game.GameData;

namespace Game.GameData
{
	public class AnimationAudioEventListGameData : AudioEventListGameData
	{
		// DataTypeID defined in the model-editor in modeleditor/Data/_Game/game_code.json
		public const string DataTypeID = "9e74331c-8a48-4e59-a08c-518c36ecca6f";

		public const string BundleName = "audio";

		private static AnimationAudioEventListGameData s_empty;

		/// Access to the empty data object. This object contains the proper data and components, all set
		/// to component defaults. It can be used when expected data asset is not found/loaded.
		public static new AnimationAudioEventListGameData Empty
		{
			get
			{
				// The first read creates and initializes the shared empty object; later reads
				// return that same instance, so InitEmptyGameDataObject runs on it only once.
				if(s_empty == null)
				{
					s_empty = new AnimationAudioEventListGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		/// <summary>
		/// Like the three below, this is set only by AssignComponentLinks and stays null until that
		/// method has run.
		/// </summary>
		public FootstepAudioComponent FootstepAudioComponent { get; private set; }
		public FoleyAudioComponent FoleyAudioComponent { get; private set; }
		public AnimationAIAudioComponent AnimationAIAudioComponent { get; private set; }
		public AnimationAudioComponent AnimationAudioComponent { get; private set; }



		public FootstepAudioItem[] FootstepAudioEvents
		{
			get
			{
				return FootstepAudioComponent.FootstepAudioEvents;
			} 
		}

		public FoleyAudioItem[] FoleyAudioEvents
		{
			get
			{
				return FoleyAudioComponent.FoleyAudioEvents;
			} 
		}

		public AnimationAIAudioItem[] AnimationAIAudioEvents
		{
			get
			{
				return AnimationAIAudioComponent.AnimationAIAudioEvents;
			} 
		}

		public AnimationAudioItem[] AnimationAudioEvents
		{
			get
			{
				return AnimationAudioComponent.AnimationAudioEvents;
			} 
		}

		public override void AssignComponentLinks()
		{
			// The base links run first, so inherited components are in place before this class
			// adds its own.
			base.AssignComponentLinks();
			// The as-cast gives null both when the component is absent and when the lookup returns
			// another type, and both cases take the Empty fallback below.
			FootstepAudioComponent = GetComponent(typeof(FootstepAudioComponent)) as FootstepAudioComponent;
			if (FootstepAudioComponent == null)
			{
				FootstepAudioComponent = Game.GameData.FootstepAudioComponent.Empty;
			}
			FoleyAudioComponent = GetComponent(typeof(FoleyAudioComponent)) as FoleyAudioComponent;
			if (FoleyAudioComponent == null)
			{
				FoleyAudioComponent = Game.GameData.FoleyAudioComponent.Empty;
			}
			AnimationAIAudioComponent = GetComponent(typeof(AnimationAIAudioComponent)) as AnimationAIAudioComponent;
			if (AnimationAIAudioComponent == null)
			{
				AnimationAIAudioComponent = Game.GameData.AnimationAIAudioComponent.Empty;
			}
			AnimationAudioComponent = GetComponent(typeof(AnimationAudioComponent)) as AnimationAudioComponent;
			if (AnimationAudioComponent == null)
			{
				AnimationAudioComponent = Game.GameData.AnimationAudioComponent.Empty;
			}
		}

	}
}

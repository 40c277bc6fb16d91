/*
 * Keeps a preview figure in step with a source character. Register hooks the source's
 * equipment-changed and slot-visibility events, and both lead to RegenerateAppearance.
 * RegenerateAppearance runs LoadCharacterRoutine, either as a coroutine on GameState or drained
 * inside the call. The routine copies stats, portrait, gear and appearance, rebuilds the skeleton
 * when race or gender differ, and generates meshes and HD textures in slices of about 5 ms. It
 * then hands off to HandlePostGenerate, which plays any pending equip animation, shows the camera
 * again and runs a queued rebuild. m_regenerating and m_queuedRegenerate make sure only one
 * rebuild runs at a time.
 */
using Game.GameData;
using Onyx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;

namespace Game
{
	public class PaperdollCharacter : OnyxBehavior
	{
		private GameObject m_sourceObject;
		/// <summary>
		/// True from the start of RegenerateAppearance until HandlePostGenerate. While it is set,
		/// new requests are merged into m_queuedRegenerate instead of starting a second routine.
		/// </summary>
		private bool m_regenerating;
		private bool m_equipAnimationRequired;
		/// <summary>
		/// Flags are OR-ed, so a queued Reload followed by a queued Appearance becomes Reload |
		/// Appearance (value 3), run once after the current rebuild.
		/// </summary>
		private RegenerateFlags m_queuedRegenerate;
		private bool m_queuedEquipAnimationRequired;
		private NPCAppearance m_baseNPCAppearance;
		private AnimationController m_animationController;
		/// <summary>
		/// Shared scratch list that is cleared before and after each use, so it never keeps
		/// renderer references between loads.
		/// </summary>
		private static List<Renderer> s_allRenderers = new List<Renderer>();
		/// <summary>
		/// Set while the routine loads gear. During that time HandleOnSourceEquipmentChanged
		/// returns at once, so loading cannot trigger another rebuild.
		/// </summary>
		private bool m_ignoreEquipmentChanged;
		private bool m_usingAlternateAppearance;
		private GenericAppearance m_alternateAppearance;
		private GameObject m_baseSkeleton;
		private bool m_inCombatStance;
		private Coroutine m_loadCharacterRoutine;
		/// <summary>
		/// Reload (1) | Appearance (2) = 3.
		/// </summary>
		public const RegenerateFlags AllRegenerateFlags = RegenerateFlags.Reload | RegenerateFlags.Appearance;
		/// <summary>
		/// Only the first completed load does the activate/deactivate warmup.
		/// </summary>
		private bool m_requiresWarmup = true;

		[Flags]
		public enum RegenerateFlags
		{
			/// <summary>
			/// Copies gender, race, class, personality, portrait, gear and appearance from the
			/// source.
			/// </summary>
			Reload = 1 << 0,
			/// <summary>
			/// Runs the appearance GenerateRoutine, which rebuilds the meshes and skeleton.
			/// </summary>
			Appearance = 1 << 1,
		}

		public static int PaperdollLayer
		{
			// Looked up by name on every access. Unity returns -1 when no layer has that name.
			get { return LayerMask.NameToLayer("Paperdoll"); }
		}

		public AlphaControl AlphaControl { get; private set; }

		/// <summary>
		/// Removes the two handlers added in Register. It also stops the load routine, which runs
		/// on GameState and would otherwise keep running after this object is destroyed.
		/// </summary>
		protected override void OnyxDestroy()
		{
			if( m_sourceObject )
			{
				Equipment sourceEquipment = m_sourceObject.GetComponent<Equipment>();
				if( sourceEquipment )
				{
					sourceEquipment.OnEquipmentChanged -= HandleOnSourceEquipmentChanged;
				}

				NPCAppearance sourceAppearance = m_sourceObject.GetComponent<NPCAppearance>();
				if( sourceAppearance )
				{
					sourceAppearance.OnSlotVisibilityChanged.Unsubscribe( OnSlotVisibilityChanged );
				}
			}

			StopAnyLoadRoutines();

			base.OnyxDestroy();
		}

		/// <summary>
		/// The animator controller is rebound here, and only then does InCombat receive the new
		/// stance.
		/// </summary>
		public void SetInCombatStance( bool inCombat )
		{
			m_inCombatStance = inCombat;
			SetupAnimController();
		}

		/// <summary>
		/// Must run before any regeneration, because LoadCharacterRoutine reads m_sourceObject and
		/// HandlePostGenerate uses m_animationController. m_equipAnimationRequired starts true, so
		/// the first build plays an equip animation.
		/// </summary>
		public void Register( GameObject source )
		{
			m_sourceObject = source;
			Equipment sourceEquipment = m_sourceObject.GetComponent<Equipment>();
			if( sourceEquipment )
			{
				sourceEquipment.OnEquipmentChanged += HandleOnSourceEquipmentChanged;
			}

			m_baseNPCAppearance = GetComponent<NPCAppearance>();
			NPCAppearance sourceAppearance = m_sourceObject.GetComponent<NPCAppearance>();
			if( sourceAppearance )
			{
				sourceAppearance.OnSlotVisibilityChanged.Subscribe( OnSlotVisibilityChanged );
			}

			m_equipAnimationRequired = true;
			m_animationController = GetComponent<AnimationController>();
			AlphaControl = ResourceManager.GetOrAddComponent<AlphaControl>( gameObject );
		}

		public bool IsRegenerating()
		{
			return m_regenerating;
		}

		/// <summary>
		/// A null model leaves everything unchanged. Otherwise the base appearance is destroyed and
		/// disabled, and a GenericAppearance on the paperdoll layer is built from the model.
		/// </summary>
		public void HandleAlternateModelEnable( CharacterModelVisualData model )
		{
			if( model == null )
			{
				return;
			}

			// Normal playable character toggling on of a form change
			if( m_baseNPCAppearance != null )
			{
				m_baseNPCAppearance.DestroyAppearance();
				m_baseNPCAppearance.enabled = false;
				if( m_baseSkeleton != null )
				{
					m_baseSkeleton.SetActive( false );
				}
				else
				{
					Debug.LogError( "Unable to disable base skeleton. It is either null or destroyed!" );
				}
			}

			var alternate = ResourceManager.GetOrAddComponent<GenericAppearance>( gameObject );
			alternate.enabled = true;
			alternate.CharacterLayer = PaperdollLayer;
			alternate.ModelVisualData = model;
			m_alternateAppearance = alternate;
			m_alternateAppearance.Regenerate();

			SetupAnimController();

			m_usingAlternateAppearance = true;
		}

		public void HandleAlternateModelEnable( ChangeFormEffectGameData formChange )
		{
			if( formChange != null )
			{
				// The loaded asset is cast to CharacterModelVisualData through object.
				var model = (CharacterModelVisualData)(object)ResourceManager.LoadAsset(formChange.NewFormAppearance, AssetBundleHint.Characters);
				HandleAlternateModelEnable( model );
				// Reads the Animator from the model that the overload above has just generated, so
				// it must run after that call.
				StatusEffectApplyClear.ChangeFormSetUpAnimator( gameObject, m_alternateAppearance.Model.GetComponent<Animator>(), AnimationUtils.GetAnimator( gameObject ), formChange );
			}
		}

		/// <summary>
		/// Does nothing unless an alternate form is active. LoadCharacterRoutine calls it first, so
		/// every rebuild starts from the base form.
		/// </summary>
		public void HandleAlternateModelDisable()
		{
			if( !m_usingAlternateAppearance )
			{
				return;
			}

			if( m_alternateAppearance != null )
			{
				m_alternateAppearance.DestroyAppearance();
				m_alternateAppearance.enabled = false;
			}

			if( m_baseNPCAppearance != null )
			{
				m_baseNPCAppearance.enabled = true;
				m_baseNPCAppearance.Regenerate();
				if( m_baseSkeleton != null )
				{
					m_baseSkeleton.SetActive( true );
				}
				else
				{
					Debug.LogError( "Unable to enable base skeleton. It is either null or destroyed!" );
				}

				StatusEffectApplyClear.ChangeFormRestoreAnimator( GetComponent<AnimationController>(), AnimationUtils.GetAnimator( gameObject ), m_baseNPCAppearance, true );
			}

			m_usingAlternateAppearance = false;
		}

		public void ReloadTints()
		{
			// Copies the source's appearance data onto the preview, then applies tints within this
			// call.
			NPCAppearance sourceAppearance = ComponentUtils.GetComponent<NPCAppearance>( m_sourceObject );
			NPCAppearance paperdollAppearance = ComponentUtils.GetComponent<NPCAppearance>( gameObject );
			MirrorCharacterUtils.CopyAppearance( paperdollAppearance, sourceAppearance );
			ApplyTints( false );
		}

		public void ApplyTints( bool withCoroutine )
		{
			NPCAppearance appearance = ComponentUtils.GetComponent<NPCAppearance>( gameObject );
			if(appearance != null)
			{
				// Unity cannot start a coroutine on an inactive object. An inactive preview
				// therefore runs ApplyTints through CoroutineUtils.ExecuteAll in the same call.
				if ( withCoroutine && appearance.gameObject.activeInHierarchy)
				{
					appearance.StartCoroutine(appearance.ApplyTints());
				}
				else
				{
					CoroutineUtils.ExecuteAll( appearance.ApplyTints() );
				}
			}
		}

		/// <summary>
		/// Picks the paper-doll controller path from the race and gender override tables. An empty
		/// gender entry falls back to the entry at index 2, and an empty path there falls back to
		/// the fixed Paper_Doll controller. BindComponents runs after the swap.
		/// </summary>
		public void SetupAnimController()
		{
			var anim = GetComponent<AnimationController>();
			if( anim )
			{
				var animator = GetComponent<Animator>();
				if( animator )
				{
					// Uses the enum values as array indices, so RaceOverrides and GenderOverride
					// need an entry for every body type and gender value.
					AnimationRaceOverride raceData = GlobalGameSettingsGameData.Instance.RaceOverrides[(int)m_baseNPCAppearance.RacialBodyType];
					AnimationGenderOverride genderOverride = raceData.GenderOverride[(int)m_baseNPCAppearance.gender];
					string path = genderOverride.PaperDoll;

					if(String.IsNullOrEmpty(path))
					{
						path = raceData.GenderOverride[2].PaperDoll;
					}

					if( !String.IsNullOrEmpty(path) )
					{
						animator.runtimeAnimatorController = ResourceManager.LoadAsset( path, AssetBundleHint.Animation ) as RuntimeAnimatorController;
					}
					else
					{
						animator.runtimeAnimatorController = ResourceManager.LoadAsset( "Assets/Art/Animation/AnimationControllers/PaperDoll/Paper_Doll.controller", AssetBundleHint.Animation ) as RuntimeAnimatorController;
					}
				}
					
				anim.BindComponents();
				anim.InCombat = m_inCombatStance;
			}
		}

		public void StopAnyLoadRoutines()
		{
			// The routine was started on GameState, so it has to be stopped there.
			if( m_loadCharacterRoutine != null )
			{
				GameState.Instance.StopCoroutine( m_loadCharacterRoutine );
				m_loadCharacterRoutine = null;
			}
		}

		public IEnumerator LoadCharacterRoutine( RegenerateFlags flags )
		{
			HandleAlternateModelDisable();
			// Waits one frame after leaving any alternate form.
			yield return null;

			var appearance = GetComponent<NPCAppearance>();
			appearance.CharacterLayer = PaperdollLayer;

			var stats = GetComponent<CharacterStatsMutable>();
			// Keeps the preview's abilities from being registered with the ability manager.
			stats.AbilityList.ShouldRegisterAbilitiesWithAbilityManager = false;

			var sourceEquipment = m_sourceObject.GetComponent<Equipment>();
			bool recreateSkeleton = false;
			if( (flags & RegenerateFlags.Reload) != 0 )
			{
				var baseStats = m_sourceObject.GetComponent<CharacterStats>();
				var baseAppearance = m_sourceObject.GetComponent<NPCAppearance>();
				var basePortrait = m_sourceObject.GetComponent<Portrait>();
				// Computed before SetGender overwrites the preview's values, so the comparison
				// still sees the old race and gender.
				recreateSkeleton = baseAppearance.RacialBodyType != appearance.RacialBodyType || appearance.gender != baseStats.Gender;
				stats.SetGender( baseStats.Gender );
				stats.SetCharacterRace( baseStats.RaceData );
				stats.SetCharacterSubrace( baseStats.SubraceData );
				stats.CopyClassLevelData( baseStats );
				stats.SetPersonality( baseStats.PersonalityData );

				var portrait = ResourceManager.GetOrAddComponent<Portrait>( gameObject );
				if( basePortrait )
				{
					basePortrait.CopyTo( portrait );
				}

				// NOTE: Could potentially avoid this by using SetEquipmentWithoutRefresh in LoadEquipment and then doing
				// a final refresh at some point when all objects have loaded the mesh and material. However the current implementation
				// works without any problems so keeping it that way to minimize risk.
				m_ignoreEquipmentChanged = true;
				// Loaded here so that CopyAppearance below works from the current gear. The same
				// gear is loaded again after generation.
				MirrorCharacterUtils.LoadEquipment( gameObject, sourceEquipment.CurrentItems );
				MirrorCharacterUtils.LoadProps( gameObject, sourceEquipment );
				m_ignoreEquipmentChanged = false;
				MirrorCharacterUtils.CopyAppearance( appearance, baseAppearance );
			}

			var mapper = GetComponent<AnimationBoneMapper>();
			mapper.ClearAll();

			// When we toggle race, the skeleton used is also recreated.
			if( recreateSkeleton )
			{
				// On a race or gender change, the old skeleton and the Animator are destroyed at
				// once, so the generation below does not start from them.
				var skeleton = GameUtilities.FindSkeletonTransform( gameObject );
				if( skeleton != null )
				{
					skeleton.name = "old_skel";
					ResourceManager.DestroyGameObjectImmediate( skeleton.gameObject );
				}

				var animator = GetComponent<Animator>();
				if( animator )
				{
					ResourceManager.DestroyComponentImmediate( animator );
				}
			}

			var stopwatch = new Stopwatch();
			stopwatch.Start();

			// This should cause a rebuild of the skeleton
			if( (flags & RegenerateFlags.Appearance) != 0 )
			{
				// Steps the generator by hand and yields once more than 5 ms have passed. For
				// example, steps of 2 ms each yield after the third step (6 ms) and then restart
				// the clock. An exception is logged and the loop keeps stepping.
				var generateRoutine = appearance.GenerateRoutine();
				bool running = true;
				while( running )
				{
					try
					{
						running = generateRoutine.MoveNext();
					}
					catch( Exception ex )
					{
						Debug.LogException( ex );
						running = true;
					}

					if( stopwatch.ElapsedMilliseconds > 5 )
					{
						yield return null;
						stopwatch.Restart();
					}
				}
			}

			var anim = GetComponent<Animator>();
			if( anim )
			{
				// Unscaled time lets the preview animate while Time.timeScale is zero.
				anim.updateMode = AnimatorUpdateMode.UnscaledTime;
			}
			yield return null;

			// Runs after generation because the Animator may have been recreated.
			SetupAnimController();
			Paperdoll.SetPaperdollLayer( gameObject, true );
			yield return null;

			// Equipment and props are wrapped separately, so props still load when the equipment
			// load throws.
			m_ignoreEquipmentChanged = true;
			try
			{
				MirrorCharacterUtils.LoadEquipment( gameObject, sourceEquipment.CurrentItems );
			}
			catch( Exception ex )
			{
				Debug.LogException( ex );
			}
			try
			{
				MirrorCharacterUtils.LoadProps( gameObject, sourceEquipment );
			}
			catch( Exception ex )
			{
				Debug.LogException( ex );
			}
			m_ignoreEquipmentChanged = false;

			// The HD texture swap is stepped with the same 5 ms slicing and the same exception
			// handling.
			var hdReplace = BaseAppearance.ReplaceTexturesWithHDTexturesRoutine( gameObject, true );

			bool runningHDReplacement = true;
			stopwatch.Restart();
			while( runningHDReplacement )
			{
				try
				{
					runningHDReplacement = hdReplace.MoveNext();
				}
				catch( Exception ex )
				{
					Debug.LogException( ex );
					runningHDReplacement = true;
				}

				if( stopwatch.ElapsedMilliseconds > 5 )
				{
					yield return null;
					stopwatch.Restart();
				}
			}

			// Repeated after the texture swap so the controller and layer match the final objects.
			SetupAnimController();
			Paperdoll.SetPaperdollLayer( gameObject, true );

			// Triggers some warmup code that ensures that mesh swapping does not trigger a 1-2 second hitch.
			// Unfortunately it also causes a 1-2 frame flicker where our characters are shown for a frame in the wrong location.
			if( m_requiresWarmup )
			{
				m_requiresWarmup = false;
				// Unparents the object, turns it on and then off, and restores the parent. The
				// object ends up inactive no matter what its state was before.
				var tempParent = transform.parent;
				transform.parent = null;
				gameObject.SetActive( true );
				gameObject.SetActive( false );
				transform.parent = tempParent;
			}

			s_allRenderers.Clear();
			GetComponentsInChildren<Renderer>( true, s_allRenderers );
			// Covers inactive children too, because of the true argument.
			for( var i = 0; i < s_allRenderers.Count; i++ )
			{
				s_allRenderers[i].lightProbeUsage = LightProbeUsage.Off;
			}
			s_allRenderers.Clear();

			var alphaControl = ResourceManager.GetOrAddComponent<AlphaControl>( gameObject );
			// Requests alpha 1 for the fade-in.
			alphaControl.FadeTo( 1f, 0f, AlphaControl.FadeType.Misc );

			// Cleared first, so the handle of a queued rebuild that HandlePostGenerate starts is kept.
			m_loadCharacterRoutine = null;
			HandlePostGenerate();

			yield break;
		}

		/// <summary>
		/// While a rebuild is running, the flags are only queued. Otherwise the queue is cleared,
		/// the camera is hidden and the routine starts. With withCoroutine false, the whole
		/// routine, including its yields, finishes before this method returns.
		/// </summary>
		public void RegenerateAppearance( RegenerateFlags flags, bool withCoroutine )
		{
			if( m_regenerating )
			{
				m_queuedRegenerate |= flags;
			}
			else
			{
				// Carries over an equip animation that was requested while the previous rebuild
				// was running.
				m_equipAnimationRequired |= m_queuedEquipAnimationRequired;

				m_regenerating = true;
				m_queuedRegenerate = 0;
				m_queuedEquipAnimationRequired = false;

				if( Paperdoll.Instance && Paperdoll.ActivePaperdollCharacter == this )
				{
					// The camera stays off until HandlePostGenerate, so a half-built figure is
					// never rendered.
					Paperdoll.s_Camera.gameObject.SetActive( false );
				}

				if(withCoroutine)
				{
					m_loadCharacterRoutine = GameState.Instance.StartCoroutine( LoadCharacterRoutine( flags ));
				}
				else
				{
					var loadRoutine = LoadCharacterRoutine( flags );
					while(loadRoutine.MoveNext())
					{
						// Load routine runs instantly!
					}
				}
			}
		}

		private void HandleOnSourceEquipmentChanged( GameObject sender, EquipmentChangedEventArgs e )
		{
			if( m_ignoreEquipmentChanged )
			{
				// We are loading gear onto our paperdoll character which fires changed events. Ignore these.
				return;
			}

			// If we have changed our visible change form this should always cause an automatic paperdoll change./
			if( e.IsChangeFormEquip ) { return; }

			if( m_regenerating )
			{
				// This overwrites, not ORs, both the queued flags and the queued equip animation,
				// so the latest change wins.
				m_queuedRegenerate = RegenerateFlags.Reload | RegenerateFlags.Appearance;
				// An equip animation plays when a cannot-sheathe weapon is equipped. In combat
				// stance it also plays when any weapon goes in or out. For example, removing a
				// sword in combat gives EquippableIsWeapon(old) = true.
				m_queuedEquipAnimationRequired = EquippableIsCannotSheatheWeapon( e.NewEquippable );
				if( m_inCombatStance )
				{
					m_queuedEquipAnimationRequired |= EquippableIsWeapon( e.NewEquippable ) || EquippableIsWeapon( e.OldEquippable );
				}
			}
			else
			{
				// This is just a small hack to that when we change gear in the middle of combat we
				// do an unsheathe animation. No real way around as we lose which weapon we hold while in combat.
				m_equipAnimationRequired = EquippableIsCannotSheatheWeapon( e.NewEquippable );
				if( m_inCombatStance )
				{
					m_equipAnimationRequired |= EquippableIsWeapon( e.NewEquippable ) || EquippableIsWeapon( e.OldEquippable );
				}

				RegenerateAppearance( RegenerateFlags.Reload | RegenerateFlags.Appearance, true );
			}
		}

		private void HandlePostGenerate()
		{
			// The equip animation plays once and the flag is cleared.
			if( m_equipAnimationRequired )
			{
				m_animationController.PlayEquip();
				m_equipAnimationRequired = false;
			}

			// Cleared before the queued rebuild below, otherwise RegenerateAppearance would only
			// queue it again.
			m_regenerating = false;
			if( Paperdoll.Instance && Paperdoll.ActivePaperdollCharacter == this )
			{
				Paperdoll.s_Camera.gameObject.SetActive( true );
				// Reapplies the stored view angle to the new model.
				Paperdoll.LookAt( Paperdoll.Angle );
			}

			if( m_queuedRegenerate != 0 )
			{
				RegenerateAppearance( m_queuedRegenerate, true );
			}
		}

		private void OnSlotVisibilityChanged( EquipmentSlot slot )
		{
			// Any slot visibility change on the source causes a full rebuild.
			RegenerateAppearance( RegenerateFlags.Reload | RegenerateFlags.Appearance, true );
		}

		/// <summary>
		/// Returns false for null and for items that are not in a weapon slot. For weapon-slot
		/// items it returns the game data's CannotSheathe. It uses the same four-slot test as
		/// EquippableIsWeapon.
		/// </summary>
		private bool EquippableIsCannotSheatheWeapon( Equippable equippable )
		{
			bool cannotSheatheValue = false;
			if( equippable != null )
			{
				if( equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.PrimaryWeaponOnly || 
					equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.SecondaryWeaponOnly ||
					equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary ||
					equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.AnyWeapon )
				{
					cannotSheatheValue = equippable.EquippableGameData.CannotSheathe;
				}
			}

			return cannotSheatheValue;
		}

		private bool EquippableIsWeapon( Equippable equippable )
		{
			if( equippable != null )
			{
				if( equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.PrimaryWeaponOnly ||
					equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.SecondaryWeaponOnly ||
					equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary ||
					equippable.PermittedEquipmentSlot == PermittedEquipmentSlot.AnyWeapon )
				{
					return true;
				}
			}

			return false;
		}
	}
}

/*
 * Runs the party's rest. Either a yes/no prompt or a direct call leads to Rest, which picks a
 * movie for the movie window, advances world time by RestDuration and applies per-member resting
 * through TriggerOnResting. It then clears projectiles and fading effects. ShowRestUI stores the
 * mode in m_restMode for OnConfirmDialog to read when the prompt ends, so a second call before the
 * first prompt closes replaces the mode. WhyCannotRest and WhyCannotWait gather CannotCampReason
 * flags, which decide which window ShowRestWindow opens, the result of CanRest and the text from
 * GetCannotCampReasonString.
 */
using UnityEngine;
using System;
using Onyx;
using Game.UI;
using Game.GameData;

// resting, camping and waiting for the party
namespace Game
{
	public static class Resting
	{
		/// <summary>
		/// Rest length in hours; RestDuration always uses this value and never reads a player
		/// preference.
		/// </summary>
		public const int DEFAULT_REST_HOURS = 8;
		public const int DEFAULT_WAIT_HOURS = 1;
		
		
		// data variables
		private static RestMode m_restMode;
		
		//properties
		public static GameTimeInterval RestDuration {
			get { return GameTimeInterval.FromHours( DEFAULT_REST_HOURS ); }
		}
		
		public static GameTimeInterval WaitDuration {
			// Reads the hour count from the DefaultWaitHours player preference, falling back to
			// DEFAULT_WAIT_HOURS (1) when it has never been set.
			get { return GameTimeInterval.FromHours( PlayerPrefs.GetInt( "DefaultWaitHours", DEFAULT_WAIT_HOURS ) ); }
		}
		

		public static void ShowRestUI( RestMode restMode )
		{
			// Kept in a static field because the dialog callback receives only the result and the
			// box, not the mode.
			m_restMode = restMode;
			UIMessageBox dlg = UIWindowManager.ShowMessageBox( UIMessageBox.ButtonStyle.YesNo, GuiStringTable.GetText(356), GuiStringTable.Format(359, RestDuration ) );
			dlg.OnDialogEnd += OnConfirmDialog;
		}
		
		
		private static void OnConfirmDialog( UIMessageBox.Result result, UIMessageBox owner )
		{
			// Any other result closes the prompt without resting or changing time.
			if ( result == UIMessageBox.Result.Affirmative )
			{
				// no need to remove dialog callback, always re-registered when a new dialog is created
				Rest( m_restMode );
			}
		}
		
		
		/// <summary>
		/// Rest for the standard time, without displaying any interface.
		/// </summary>
		public static void Rest( RestMode mode, MovieType overrideMovie=MovieType.None )
		{
			// Modes other than Camp and Inn, such as Scripted, start with no movie.
			MovieType movie = MovieType.None;
			if ( mode == RestMode.Camp )
			{
				movie = MovieType.Camp;
			}
			else if ( mode == RestMode.Inn )
			{
				movie = MovieType.Inn;
			}
			
			CharacterStats stats = GameState.PlayerCharacter.GetComponent<CharacterStats>();
			// Critical or worse fatigue replaces the mode's movie, so an Inn rest at Critical
			// fatigue plays Watcher.
			if ( stats.GetFatigueLevel() >= FatigueLevel.Critical )
			{
				movie = MovieType.Watcher;
			}

			// A movie given by the caller wins over both the mode and the fatigue choice.
			if (overrideMovie != MovieType.None)
			{
				UISingletonHudWindow<UIMovieManager>.Instance.ForMode = overrideMovie;
				overrideMovie = MovieType.None;
			}
			else
			{
				UISingletonHudWindow<UIMovieManager>.Instance.ForMode = movie;
			}

			// ForMode is set before the window is shown, so the window opens with the chosen
			// movie.
			UISingletonHudWindow<UIMovieManager>.Instance.ShowWindow();

			// Time jumps by the fixed eight hours of RestDuration.
			WorldTime.Instance.AdvanceTime( RestDuration, WorldTimeJumpType.Rest, true );
			// Only camping tries to eat food, while Inn and Scripted rests fully restore: Camp
			// passes (true, false), Inn and Scripted pass (false, true), and any other mode passes
			// (false, false).
			TriggerOnResting(mode==RestMode.Camp, mode==RestMode.Inn || mode==RestMode.Scripted);
			Projectile.DestroyAllProjectiles();
			GameUtilities.ClearFadingEffects();

			// The tracker is a Unity object tested for existence, so the stat is counted only when
			// a tracker is present.
			if (AchievementTracker.Instance)
			{
				AchievementTracker.Instance.IncrementTrackedStat(TrackedAchievementStat.NumRestsUsed);
			}
		}
		
		/// <summary>
		/// Skips members with no CharacterStats and raises GameState.OnResting once, after every
		/// member has been handled.
		/// </summary>
		public static void TriggerOnResting( bool tryEatFood, bool fullyRestore )
		{
			// call on resting script method on all party members
			foreach( PartyMember member in PartyManager.Instance.GetActivePartyMembers( ) )
			{
				CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>( member );
			
				if( stats != null )
				{
					var summon = member.GetComponent<SummonedCharacter>();
					// A summoned character rests with its summoner's food preference; when the
					// summoner has no PartyMember, the summon's own data is used.
					var restingEater = summon != null ? ComponentUtils.GetComponent<PartyMember>( summon.Summoner ) : null;

					ConsumableGameData consumableData = (restingEater != null ? restingEater : member).PartyMemberData.RestFoodPreference;
					// With no food attempt or no preference set, the caller's fullyRestore decides
					// the rest.
					if( tryEatFood && !DataObject.IsNullOrEmpty( consumableData ) )
					{
						// An item that is not a Consumable counts the same as no item and falls
						// through to the fullyRestore branch.
						Consumable eatenItem = PartyManager.Instance.PartyGetItem( consumableData ) as Consumable;
						if( eatenItem != null )
						{
							// Consume duration can vary
							if (eatenItem.ConsumableGameData.RestType == FoodRestType.Unusable)
							{
								// Food marked Unusable gives no bonus, so the rest follows
								// fullyRestore as passed.
								stats.HandleGameOnResting( fullyRestore );
							}
							else if (eatenItem.ConsumableGameData.RestType == FoodRestType.PreparedMeal || !GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.OnlyPreparedMealsRestPredicate))
							{
								// A prepared meal always fully restores; any other food fully
								// restores unless an enabled challenge matches the
								// prepared-meals-only predicate.
								stats.HandleGameOnResting( true );
							}
							else
							{
								// Non-prepared food under that challenge gives only a partial
								// rest.
								stats.HandleGameOnResting( false );
							}

							// Only a non-summoned member casts the food's ability, on itself; a
							// summon gets the rest effect without it.
							if( summon == null )
							{
								eatenItem.SetUpAbility( member.gameObject );
								eatenItem.Ability.CastImmediately( member.gameObject );
							}
						}
						else
						{
							stats.HandleGameOnResting( fullyRestore );
						}
					}
					else
					{
						stats.HandleGameOnResting( fullyRestore );
					}

				}
			}

			// The RestOrWait HUD alert is cancelled only after the rest has been applied.
			GameState.OnResting.Trigger();
			UIHudAlerts.Cancel( UIActionBarOnClick.ActionType.RestOrWait );
		}
		
		public static void ShowRestWindow()
		{
			// Supply and map reasons are masked off here. If nothing else blocks resting and a
			// free rest is available, the store window opens instead of the rest window:
			// NoSupplies alone opens the store, but NoSupplies with InCombat opens the rest
			// window.
			CannotCampReason ignored = CannotCampReason.NoSupplies | CannotCampReason.NoCampMap | CannotCampReason.NoCampCurrentlyMap;
			CannotCampReason reason = WhyCannotRest();
			if ((reason & ~ignored) == 0 && UIDisableIfFreeRestAvailable.FreeRestAvailable())
			{
				UISingletonHudWindow<UIStoreManager>.Instance.ShowWindow();
			}
			else
			{
				UISingletonHudWindow<UIRestManager>.Instance.ShowWindow();
			}
		}
		
		public static bool CanShowRestWindow()
		{
			// Makes the same choice as ShowRestWindow, so the check matches the window that would
			// open; the two must be changed together.
			CannotCampReason ignored = CannotCampReason.NoSupplies | CannotCampReason.NoCampMap | CannotCampReason.NoCampCurrentlyMap;
			CannotCampReason reason = WhyCannotRest();
			if ((reason & ~ignored) == 0 && UIDisableIfFreeRestAvailable.FreeRestAvailable())
			{
				return UISingletonHudWindow<UIStoreManager>.Instance.CanShow( );
			}
			return UISingletonHudWindow<UIRestManager>.Instance.CanShow( );
		}

		/// <summary>
		/// Check if the party can currently rest.
		/// </summary>
		/// <returns> bool </returns>
		public static bool CanRest()
		{
			// Any flag, including NoSupplies or NoCampMap, makes this false.
			return WhyCannotRest() == CannotCampReason.None;
		}

		/// <summary>
		/// Camps once the inventory window is hidden, unregistering itself.
		/// </summary>
		private static void CampFromStash( UIHudWindow window )
		{
			UIInventoryManager inventory = UISingletonHudWindow<UIInventoryManager>.Instance;
			// Removed before camping so the handler runs once per registration, not on every later
			// hide.
			inventory.OnWindowHidden -= CampFromStash;
			Camp();
		}

		/// <summary>
		/// Call to activate the camp function manually
		/// </summary>
		public static void Camp()
		{
			Rest( RestMode.Camp );
		}
		
		/// <summary>
		/// Returns true if the player can currently rest, false otherwise
		/// </summary>
		/// <returns></returns>
		public static bool ShouldShowRestIcon()
		{
			// Checks only the map's camp permission and rest type; combat, crew and visible
			// enemies are not considered, and with no current map the icon is shown.
			if( GameState.Instance.CurrentMap != null )
			{
				if( !GameState.Instance.CurrentMap.CanCamp &&
				    !WorldMap.Instance.GetOverriddenCanCamp( GameState.Instance.CurrentMap ) )
				{
					return false;
				}
				if( WorldMap.Instance.GetCanRest( GameState.Instance.CurrentMap ) == AreaRestType.CantRest )
				{
					return false;
				}
			}
			
			return true;
		}

        /// <summary>
        /// Determines why we cannot rest.
        /// </summary>
        /// <returns></returns>
        public static CannotCampReason WhyCannotRest()
		{
			// Flags accumulate rather than returning at the first problem, so callers see every
			// reason at once.
			CannotCampReason reason = CannotCampReason.None;
			
			// A missing player character adds Error, but the other checks still run.
			if( GameState.PlayerCharacter == null )
				reason |= CannotCampReason.Error;
			
			if( GameState.InCombat )
				reason |= CannotCampReason.InCombat;
			
			if( GameState.Instance.CurrentMap != null )
			{
				// The world map can override a map's own CanCamp setting to allow camping.
				if( !GameState.Instance.CurrentMap.CanCamp && !WorldMap.Instance.GetOverriddenCanCamp( GameState.Instance.CurrentMap ) )
					reason |= CannotCampReason.NoCampMap;
				
				if( WorldMap.Instance.GetCanRest( GameState.Instance.CurrentMap ) == AreaRestType.CantRest )
					reason |= CannotCampReason.NoCampCurrentlyMap;
			}

			if( WorldMapPlayer.Instance != null && WorldMapPlayer.Instance.CurrentTransitMode == WorldMapTransitMode.Sailing || GameState.Instance.CurrentMapHasShipCrew )
			{
				if( ShipManager.Instance.GetActivePlayerShip().IsUnderManned )
					reason |= CannotCampReason.NotEnoughCrew;
			}

			// PartyManager is tested as a Unity object before asking whether the party can see an
			// enemy.
			if( PartyManager.Instance && PartyManager.Instance.CanPartySeeEnemy( ) )
				reason |= CannotCampReason.PartyCanSeeEnemy;
			
			return reason;
		}

		/// <summary>
		/// Determines why the player cannot currently wait.
		/// </summary>
		/// <returns> The reasons, None if the player can wait. </returns>
		public static CannotCampReason WhyCannotWait()
		{
			// Waiting is blocked only by combat or by the world map's wait rule for the current
			// map.
			CannotCampReason reason = CannotCampReason.None;
			
			if( GameState.InCombat )
				reason |= CannotCampReason.InCombat;
			
			// Reuses the NoCampCurrentlyMap flag, so the wait message for that map is the same
			// text as the rest one.
			if( !WorldMap.Instance.GetCanWait( GameState.Instance.CurrentMap ) )
				reason |= CannotCampReason.NoCampCurrentlyMap;
			
			return reason;
		}

        /// <summary>
        /// A string that describes why a player may not be able to wait.
        /// </summary>
        /// <returns> The <see cref="string"/>. </returns>
        public static string GetCannotWaitReasonString()
		{
			return GetCannotCampReasonString( WhyCannotWait() );
		}

        /// <summary>
        /// String explaining why the player may not be able to camp.
        /// </summary>
        /// <returns></returns>
        public static string GetCannotCampReasonString()
		{
			return GetCannotCampReasonString( WhyCannotRest() );
		}

		/// <summary>
		/// String explaining a why not enum value
		/// </summary>
		public static string GetCannotCampReasonString( CannotCampReason reason )
		{
			// Only one message is returned, chosen by the priority of this chain: InCombat
			// together with NoCampMap yields the NoCampMap text. None, Error and any flag without
			// a branch fall to the fixed error string.
			if( ( reason & CannotCampReason.NotEnoughCrew ) != 0 )
				return GuiStringTable.GetText( 4395 );
			else if( ( reason & CannotCampReason.NoCampMap ) != 0 )
				return GuiStringTable.GetText( 1351 );
			else if( ( reason & CannotCampReason.NoCampCurrentlyMap ) != 0 )
				return GuiStringTable.GetText( 4011 );
			else if( ( reason & CannotCampReason.NoSupplies ) != 0)
				return GuiStringTable.GetText( 1350 );
			else if( ( reason & CannotCampReason.InCombat ) != 0)
				return GuiStringTable.GetText( 1349 );
			else if( ( reason & CannotCampReason.PartyNotGathered ) != 0)
				return GuiStringTable.GetText( 1352 );
			else if( ( reason & CannotCampReason.PartyCanSeeEnemy ) != 0)
				return GuiStringTable.GetText( 1353 );
			else
				return "*NoCamp: Error*";
		}
	}
}

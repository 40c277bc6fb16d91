/*
 * Applies this ability's status effects once the owner's AIController reports at least
 * MinEnemiesForBonus threatening enemies, and clears them when a broken threat drops the count
 * below that number. It listens to the owner stats' threatened and threat-broken events between
 * HookupEvents and DetachEvents. Binary saving puts the base save version ahead of the base
 * ability's data so loading can hand that version back to the base loader.
 */
using System;
using System.IO;
using System.Text;
using Game;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
[Serializable]
public class OneStandsAlone
    : GenericAbility
{
    [Serializable]
    private class PersistentData
    {
    }

    // SAVE VERSION = 1
    public const int SaveVersion = 1;
    [NonSerialized]
    private int m_loadVersion;

    #region Type ID
    /// <summary>
    /// Should be unique to this class
    /// </summary>
    public static readonly Guid TypeID = new Guid( "d87f5faf-bf55-48cd-b5bc-8ebe26ed563a" );

    /// <summary>
    /// Which unique type ID does this object have
    /// </summary>
    public override Guid GetTypeID()
    {
        return OneStandsAlone.TypeID;
    }
    #endregion

    #region Constructors
    public OneStandsAlone()
    {
    }
    #endregion

    #region Save/Load
    public override int GetSaveVersion()
    {
        return OneStandsAlone.SaveVersion;
    }

    /// <summary>
    /// Writes the base class's save version ahead of the base data; LoadVersion1 reads that int
    /// back and passes it to base.Load, so the two layers carry separate versions.
    /// </summary>
    public override void Save( BinaryWriter writer )
    {
        PersistentUtils.WriteInt( writer,
                                  base.GetSaveVersion() );

        base.Save( writer );
    }

    public override void SaveJson( StringBuilder writer )
    {
        base.SaveJson( writer );
    }

    public override void Load( BinaryReader reader, int version )
    {
        m_loadVersion = version;

        switch ( m_loadVersion )
        {
            case 1:
            {
                LoadVersion1( reader );
                break;
            }

            default:
            {
                throw new Exception( "Invalid version number " + version + " passed into OneStandsAlone." );
            }
        }
    }

    public override void LoadJson( JsonTextReader jsonReader )
    {
    }

    /// <summary>
    /// Expects the layout written by Save: first the base version, then the base ability's data.
    /// </summary>
    private void LoadVersion1( BinaryReader reader )
    {
        var tempSaveVersion = PersistentUtils.ReadInt( reader );

        base.Load( reader,
                   tempSaveVersion );
    }

    #endregion

    #region Properties
    public OneStandsAloneAbilityGameData OneStandsAloneAbilityData
    {
        get
        {
            return GenericAbilityData as OneStandsAloneAbilityGameData;
        }
    }
    #endregion

    #region Event Hookup/Detachs
    protected override void HookupEvents()
    {
        base.HookupEvents();

        if ( OwnerStats )
        {
            OwnerStats.OnThreatenedByOther += ThreatenedByOther;
            OwnerStats.OnThreatenedByOtherBroken += ThreatenedByOtherBroken;
        }
    }

    protected override void DetachEvents()
    {
        base.DetachEvents();

        if ( OwnerStats )
        {
            OwnerStats.OnThreatenedByOther -= ThreatenedByOther;
            OwnerStats.OnThreatenedByOtherBroken -= ThreatenedByOtherBroken;
        }
    }
    #endregion

    #region Aggro Detection
    private void ThreatenedByOther( GameObject other )
    {
        if ( OwnerStats != null )
        {
            // Returning when an effect from this ability is already active keeps repeated threat
            // events from applying it twice.
            if ( OwnerStats.StatusEffectManager.HasStatusEffectByOrigin( this ) )
            {
                return;
            }

            var ai = Owner.GetComponent<AIController>();
            if ( ai == null )
            {
                return;
            }
            // Example: with MinEnemiesForBonus of 3, a second threatening enemy leaves
            // ThreatenedBy.Count at 2 and nothing happens; a third brings it to 3 and the effects
            // are applied.
            if ( ai.ThreatenedBy.Count < OneStandsAloneAbilityData.MinEnemiesForBonus )
            {
                return;
            }

            ApplyStatusEffects();
        }
    }

    /// <summary>
    /// Only clears effects that this ability applied, and only once the count is below the minimum.
    /// </summary>
    private void ThreatenedByOtherBroken( GameObject other )
    {
        if ( OwnerStats != null )
        {
            if ( !OwnerStats.StatusEffectManager.HasStatusEffectByOrigin( this ) )
            {
                return;
            }

            var ai = Owner.GetComponent<AIController>();
            if ( ai == null )
            {
                return;
            }
            // With a minimum of 3, a count dropping from 4 to 3 keeps the effects, while a drop
            // from 3 to 2 clears them.
            if ( ai.ThreatenedBy.Count >= OneStandsAloneAbilityData.MinEnemiesForBonus )
            {
                return;
            }

            ClearStatusEffects();
        }
    }
    #endregion
}
}

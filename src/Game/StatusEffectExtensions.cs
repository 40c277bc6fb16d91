/*
 * Extension helpers over status-effect interfaces. One flattens a source and its nested child
 * sources into a caller-supplied list. One estimates an effect's total value over its remaining
 * duration. The rest answer questions about origins by walking GetOrigin links upward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public static class IStatusEffectContextSourceExtender
    {
        /// <summary>
        /// Appends without clearing, so the caller owns the buffer and must empty it first; the
        /// same list comes back with source first and all its descendants after it.
        /// </summary>
        public static IList<IStatusEffectContextSource> GetAllSources( this IStatusEffectContextSource source, IList<IStatusEffectContextSource> buffer )
        {
            buffer.Add( source );

            var childSource = source as IStatusEffectContextChildSource;
            if( childSource != null )
            {
                buffer = ProcessChildren( childSource, buffer );
            }

            return buffer;
        }

        private static IList<IStatusEffectContextSource> ProcessChildren( IStatusEffectContextChildSource childSource, IList<IStatusEffectContextSource> buffer )
        {
            // Only the range this child appended is scanned, and deeper recursion appends past
            // lastIndex, so direct children come first, followed by each child's subtree in turn.
            int firstIndex = buffer.Count;
            childSource.GetChildStatusEffectSources( buffer );
            int lastIndex = buffer.Count - 1;

            for( int i = firstIndex; i <= lastIndex; i++ )
            {
                var childChildSource = buffer[i] as IStatusEffectContextChildSource;
                if( childChildSource != null )
                {
                    buffer = ProcessChildren( childChildSource, buffer );
                }
            }

            return buffer;
        }
    }

    public static class IStatusEffectDisplayCommonExtender
    {
        public static float GetExpectedOverTimeValue( this IStatusEffectDisplayCommon effect, GameObject character, IStatusEffectOrigin origin, bool empowered, StatBreakdown breakdown = null )
        {
            // With no character given, the origin's owner is used, because the remaining duration
            // is looked up on that object's IStatusEffectTarget.
            if( character == null && origin != null )
            {
                character = origin.GetStatusEffectOriginGameObjectOwner();
            }
            if( effect.GameData.ApplicationType == GameData.StatusEffectApplyType.ApplyOnTick )
            {
                StatBreakdown.SetBaseValue( breakdown, effect.GameData.GetBaseValue( origin, null, empowered, 1f, breakdown ) );
                var totalValue = (float)effect.CalculateValue( origin, null, empowered, 1f, breakdown );
                // Tick count is remaining duration divided by the interval. A per-tick value of 5
                // with 10 seconds left and an interval of 2 gives 5 ticks and a total of 25; the
                // breakdown base is scaled the same way.
                var onTickEffects = effect.GetDurationLeft( origin, ComponentUtils.GetComponent<IStatusEffectTarget>( character ) ) / effect.EffectiveIntervalRate;
                totalValue *= onTickEffects;
                if( breakdown != null)
                {
                    breakdown.BaseValue *= onTickEffects;
                    breakdown.Total = totalValue;
                }
                return totalValue;

            }
            else
            {
                // Effects that don't tick return a single application's value and leave the
                // breakdown untouched.
                return (float)effect.CalculateValue( origin, null, empowered, 1f, null);
            }
        }

        public static string GetDisplayStringLambda( IStatusEffectDisplayCommon effect )
        {
            return effect.GetDisplayString(default(StatusEffectFormatProvider));
        }

        public static bool ShowInUI(this IStatusEffectDisplayCommon effect, StatusEffectFormatMode formatMode, bool advancedMode)
        {
            return effect != null && effect.GetShowInUI(formatMode, advancedMode);
        }
    }

    public static class IStatusEffectOriginUtility
    {
        public static T GetOriginOfType<T>( this IStatusEffectOrigin origin ) where T : class
        {
            if( origin == null )
            {
                return default(T);
            }
            else if( origin is IHasStatusEffectOrigin<T> )
            {
                // This test runs before the direct type test, so an origin that declares an origin
                // of type T answers through it, even if it is itself a T.
                var hasOriginOfType = origin as IHasStatusEffectOrigin<T>;
                return hasOriginOfType.GetOriginOfType();
            }
            else if( origin is T )
            {
                return origin as T;
            }
            else if( origin.GetOrigin() == null )
            {
                return default(T);
            }
            else
            {
                // Otherwise the method climbs to the parent origin and retries, and the result is
                // default once a link has no parent.
                return GetOriginOfType<T>( origin.GetOrigin() );
            }
        }

        public static bool HasOriginOfType<T>( this IStatusEffectOrigin origin ) where T : class
        {
            return GetOriginOfType<T>( origin ) != null;
        }

        /// <summary>
        /// True when any link of origin1's chain, itself included, is the same object as any link
        /// of origin2's chain. For example, A and B that both have parent P give true through the
        /// P-to-P comparison.
        /// </summary>
        public static bool HasSameOrigin( this IStatusEffectOrigin origin1, IStatusEffectOrigin origin2 )
        {
            if( origin1 == null || origin2 == null )
            {
                return false;
            }
            else if( origin1 == origin2 )
            {
                return true;
            }
            else
            {
                var origin = origin1.GetOrigin();
                if( origin != null && HasSameOrigin( origin, origin2 ) )
                {
                    return true;
                }
                origin = origin2.GetOrigin();
                if( origin != null && HasSameOrigin( origin1, origin ) )
                {
                    return true;
                }
            }
            return false;
        }
    }
}

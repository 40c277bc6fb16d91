/*
 * Engine helpers: a read-only inspector attribute and a marker attribute for fields, comparers
 * that match or order objects by identity, instance ID or stripped text, a priority table for
 * ordering behaviours, and a base class that keeps one static instance per behaviour type.
 * StreamUtilities scans a stream forward through a sliding buffer for byte sequences and reports
 * matches as bit flags. The remaining classes classify types as numeric and test Unity objects for
 * null using Unity's own null rules, so destroyed objects count as missing.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyPropertyAttribute : UnityEngine.PropertyAttribute
    {
        public enum Mode
        {
            // Set this to read-only at all times
            Always,

            // Set this to read-only during runtime(or grey it out when in play mode)
            RuntimeOnly,
        }

        public readonly Mode ReadOnlyMode;

        /// <summary>
        /// Leaves ReadOnlyMode at its default value, Always, the first enum member.
        /// </summary>
        public ReadOnlyPropertyAttribute() { }

        public ReadOnlyPropertyAttribute(Mode mode)
        {
            ReadOnlyMode = mode;
        }
    }
}

namespace Onyx
{
    public class ReferenceComparer<T> : Comparer<T> where T : OnyxBehavior
    {
        public static Comparer<T> Default { get { return s_default; } }
        public override int Compare(T x, T y)
        {
            // Orders by cached instance ID, which gives a fixed order for sorting or binary search
            // that does not depend on component data.
            return x.GetCachedInstanceID().CompareTo(y.GetCachedInstanceID());
        }

        private static ReferenceComparer<T> s_default = new ReferenceComparer<T>();
    }

    public class ReferenceEqualityComparer<T> : EqualityComparer<T> where T : class
    {
        public static EqualityComparer<T> Default { get { return s_default; } }
        private static readonly ReferenceEqualityComparer<T> s_default = new ReferenceEqualityComparer<T>();

        public override bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(T obj)
        {
            // RuntimeHelpers.GetHashCode ignores any GetHashCode override, so hashing agrees with
            // ReferenceEquals even for types that override Equals or equality operators.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }

    /// <summary>
    /// Carries no data; only its presence on a field matters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredValueAttribute : System.Attribute
    {
    }

    public class ScriptExecutionOrder : IComparer<OnyxBehavior>, IComparer<UnityEngine.MonoBehaviour>, IComparer<Type>
    {
        private static ScriptExecutionOrder s_instance = new ScriptExecutionOrder();
        /// <summary>
        /// Types missing from this table count as 0. Lookup is by exact type, so a subclass of a
        /// listed type also counts as 0 unless it is listed itself. Sorting with these comparers
        /// puts lower values first: OnyxBehaviorEarlyManager at -1000 leads and
        /// OnyxBehaviorLateManager at 1000 comes last.
        /// </summary>
        static Dictionary<Type, int> s_executionPriorities = new Dictionary<Type, int>()
        {
            { typeof(OnyxBehaviorLateManager),  1000 },

            { typeof(Game.RootObjectContainer),  -550 },
            { typeof(Game.InstanceID),  -500 },

            { typeof(Game.AnalyticsManager),  -400 },

            { typeof(Localization),  -300 },

            { typeof(HairRenderer),  -200 },
            { typeof(UIDragObject),  -200 },

            { typeof(Persistence),  200 },
            { typeof(Game.GameCursor),  101 },
            { typeof(AkTerminator),  100 },

            { typeof(TMPro.TextContainer),  -110 },
            { typeof(TMPro.TextMeshPro),  -105 },
            { typeof(PartySpawner),  -100 },
            { typeof(TMPro.TextMeshProUGUI),  -100 },
            { typeof(AkInitializer),  -100 },
            { typeof(Game.UI.GUICastingManager),  -95 },
            { typeof(AkBank),  -75 },
            { typeof(AkAudioListener),  -51 },
            { typeof(Game.GameState),  -50 },
            { typeof(AkGameObj),  -40 },
            { typeof(AkState),  -30 },
            { typeof(Game.GameInput),  -28 },
            { typeof(Game.ConditionalToggle),  -27 },
            { typeof(Game.UI.UICommandLine),  -26 },
            { typeof(Game.UI.UITextRollWindow),  -25 },
            { typeof(Game.UI.UIAIBehaviorEditor),  -24 },
            { typeof(Game.UI.UIWindowManager),  -23 },
            { typeof(Game.UI.InGameUIManager),  -22 },
            { typeof(AkSwitch),  -21 },
            { typeof(Game.WeatherManager),  -20 },
            { typeof(WeatherEffects),  -19 },
            { typeof(Ceto.Ocean),  -18 },
            { typeof(Game.DayNightRender),  -17 },
            { typeof(Game.AIScheduleManager),  -16 },
            { typeof(Game.UI.UIGlossaryEnabledLabel),  -13 },
            { typeof(Game.NPCAppearance),  -12 },
            { typeof(Game.GenericAppearance),  -11 },
            { typeof(Game.WorldMapNPC),  -10 },
            { typeof(Game.Mover),  -9 },
            { typeof(Game.AIController),  -8 },
            { typeof(Game.CharacterStats),  -6 },
            { typeof(UICamera),  -6 },
            { typeof(Game.GenericAbility),  -5 },
            { typeof(Game.CharacterStatsMutable),  -4 },
            { typeof(Game.RandomEncounterSpawner),  -1 },

            { typeof(IgnoreParentRotation),  -1 },

            { typeof(Game.UI.UIAnchorToWorld),  1 },

            { typeof(Game.UI.UILayoutManager),  2 },
            { typeof(UIPanel),  3 },
            { typeof(ParallaxManager),  5 },

            { typeof(OnyxBehaviorEarlyManager),   -1000 },
        };

        public static ScriptExecutionOrder Instance { get { return s_instance; } }

        public int Compare(OnyxBehavior x, OnyxBehavior y)
        {
            // The cast routes both overloads through one lookup, which uses each object's runtime
            // type.
            return Compare((UnityEngine.MonoBehaviour)x, (UnityEngine.MonoBehaviour)y);
        }

        public int Compare(UnityEngine.MonoBehaviour x, UnityEngine.MonoBehaviour y)
        {
            int px, py;
            s_executionPriorities.TryGetValue(x.GetType(), out px);
            s_executionPriorities.TryGetValue(y.GetType(), out py);
            // Types with the same value, such as those at -100 or any unlisted types, compare
            // equal, so the sort that uses this comparer decides their relative order.
            return px.CompareTo(py);
        }

        public int Compare(Type x, Type y)
        {
            int px, py;
            s_executionPriorities.TryGetValue(x, out px);
            s_executionPriorities.TryGetValue(y, out py);
            return px.CompareTo(py);
        }

        public int GetScriptExecutionOrder(Type t)
        {
            int p;
            s_executionPriorities.TryGetValue(t, out p);
            // Unlisted types give 0, the default value TryGetValue leaves in p.
            return p;
        }
    }

    /// <summary>
    /// Static fields belong to each closed generic type, so every subclass T has its own instance,
    /// search flag, enabled count and OnInstanceFound event.
    /// </summary>
    public abstract class SingletonBehavior<T> : OnyxBehavior where T : SingletonBehavior<T>
    {
        protected static T s_instance   = null;

        protected SingletonBehavior()
        {
        }

        static bool s_lookedForInstance = false;

        static int s_enabledInstanceCount = 0;

        public static readonly OnyxEvent<T> OnInstanceFound = new OnyxEvent<T>();
        
        public static T Instance
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                CheckForInstance();
                return s_instance;
            }
        }

        public static void CheckForInstance()
        {
            // A search runs only when no instance is held and none has run since the last reset.
            // The flag is set even when nothing is found, so later calls return null without
            // searching until an object marks itself or the current instance is disabled.
            if (s_instance == null && !s_lookedForInstance)
            {
                s_instance = Game.ResourceManager.FindObjectOfType<T>();
                if (!s_instance)
                {
                    // Fallback search in the local-scene root container, including inactive
                    // children.
                    var root = Game.RootObjectContainer.GetRootObjectContainer(Game.RootObjectContainer.ContainerType.LocalScene);
                    if (root)
                    {
                        s_instance = root.GetComponentInChildren<T>(true);
                    }
                }

                if (s_instance)
                {
                    OnInstanceFound.Trigger(s_instance);
                }
            }
            s_lookedForInstance = true;
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            MarkAsInstance();
        }

        protected override void OnyxEnable()
        {
            // The instance is set before base.OnyxEnable, so code reached from there already sees
            // this object as Instance.
            MarkAsInstance();
            ++s_enabledInstanceCount;
            base.OnyxEnable();
        }

        protected override void OnyxDisable()
        {
            // Only the current instance clears the slot; disabling another copy leaves it alone.
            // Resetting the flag lets the next Instance call search again.
            if (s_instance == this)
            {
                s_instance = null;
                s_lookedForInstance = false;
            }
            --s_enabledInstanceCount;
            base.OnyxDisable();
        }

        protected override void OnyxValidate()
        {
            // Inactive or disabled objects are skipped, so editing them does not take over
            // Instance.
            if (isActiveAndEnabled)
            {
                MarkAsInstance();
            }
            base.OnyxValidate();
        }

        /// <summary>
        /// Called from awake, enable and validate, so the object that most recently woke or was
        /// enabled becomes Instance, and OnInstanceFound can fire more than once for the same
        /// object.
        /// </summary>
        public void MarkAsInstance()
        {
            s_instance = (T)this;
            // This is Unity's bool conversion, so a destroyed object does not fire the event.
            if (s_instance)
            {
                OnInstanceFound.Trigger(s_instance);
            }
        }
}

    public static class StreamUtilities
    {
        /// <summary>
        /// Lower bound on the scan buffer size; a larger buffer means fewer refills.
        /// </summary>
        public static int MinimumBufferSize = 256;

        public static bool Contains(this System.IO.Stream stream, byte[] sequence)
        {
            // True when the sequence occurs anywhere from the stream's current position onward;
            // the stream is read forward as it is searched.
            return MultiContains(stream, sequence) != 0;
        }

        /// <summary>
        /// Searches the stream for the first matching sequence from a given selection
        /// </summary>
        /// <param name="stream">The stream to search</param>
        /// <param name="sequences">The selection of sequences to search for</param>
        /// <returns>The flags corresponding to which sequences were encountered</returns>
        public static int MultiContains(this System.IO.Stream stream, params byte[][] sequences)
        {
            if (sequences == null) throw new ArgumentNullException("sequence");
            if (sequences.Length == 0) return 0;
            int maxLength = 0;
            int found = 0;
            // Bit i stands for sequences[i]. found ends with every bit set, so a full match can be
            // recognised and the scan stopped early.
            for (int i = 0; i < sequences.Length; i++)
            {
                if (sequences[i].Length > maxLength) maxLength = sequences[i].Length;
                found |= 1 << i;
            }

            // The buffer holds at least twice the longest sequence, so after compaction there is
            // always room to read more than one sequence's worth of new bytes.
            byte[] buffer = new byte[System.Math.Max(MinimumBufferSize, maxLength * 2)];
            // Beyond this position, fewer than maxLength buffer slots remain, so the longest
            // sequence might not fit; the unscanned tail is then moved to the front.
            int maxShift = buffer.Length - maxLength;
            int shift = 0, bufferOffset = 0, matched = 0;
            bufferOffset = stream.Read(buffer, 0, buffer.Length);
            int len;
            while (true)
            {
                // Example: a 256-byte buffer and a longest sequence of 4 give maxShift 252. At
                // shift 253, bytes 253..255 move to 0..2, and up to 253 new bytes are read after
                // them.
                if (shift > maxShift)
                {
                    for (int i = shift; i < bufferOffset; i++)
                    {
                        buffer[i - shift] = buffer[i];
                    }
                    bufferOffset -= shift;
                    // Read may return fewer bytes than requested, and 0 at the end of the stream,
                    // so bufferOffset counts only the bytes actually held.
                    bufferOffset += stream.Read(buffer, bufferOffset, shift);
                    shift = 0;
                }
                if (shift >= bufferOffset) break; // ran out of content
                int currentByte = buffer[shift];
                for (int i = 0; i < sequences.Length; i++)
                {
                    byte[] cand = sequences[i];
                    // A sequence that runs past the bytes held cannot match at this position and
                    // is skipped.
                    if ((shift + cand.Length) > bufferOffset) continue;
                    if (currentByte == cand[0])
                    {
                        for (len = 1; len < cand.Length; len++)
                        {
                            if (buffer[shift + len] != cand[len]) break; // mismatch
                        }
                        if (len == cand.Length)
                        {
                            matched |= 1 << i;
                            // Returns as soon as every sequence has matched. Otherwise scanning
                            // moves one byte at a time, so overlapping matches are found, and the
                            // stream is read to its end when any sequence is missing.
                            if (matched == found) return matched; // everything we are looking for
                        }
                    }
                }
                shift++;
            }
            return matched; // whatever we found
        }
    }

    public class StringComparerStripDiacriticals : System.StringComparer
    {
        public static StringComparerStripDiacriticals Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new StringComparerStripDiacriticals();
                }
                return s_instance;
            }
        }

        public override int Compare(string x, string y)
        {
            // Both strings are stripped and then compared with string.CompareTo, which is
            // culture-sensitive.
            return StringUtility.StripDiacritics(x).CompareTo(StringUtility.StripDiacritics(y));
        }

        public override bool Equals(string x, string y)
        {
            return StringUtility.EqualStripDiacritics(x, y, false);
        }

        public override int GetHashCode(string obj)
        {
            // Hashes the stripped text, so strings that differ only in diacritics get the same
            // hash.
            return StringUtility.StripDiacritics(obj).GetHashCode();
        }

        private static StringComparerStripDiacriticals s_instance = null;
    }

    public static class TypeUtilities
    {
        public static bool IsNumericType(this Type type)
        {
            // Enum types report their underlying type's code and so count as numeric; Char,
            // Boolean and nullable numeric types do not.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
    }

    public static class UnityObjectUtilities
    {
        public static bool IsNullGeneric(this object obj)
        {
            // obj.Equals(null) catches Unity objects that are destroyed but still referenced,
            // which the plain object == null check misses.
            return obj == null || obj.Equals(null);
        }

        public static bool IsNotNullGeneric(this object obj)
        {
            return obj != null && !obj.Equals(null);
        }

        public static void RemoveAllNull<T>(this List<T> list) where T : UnityEngine.Object
        {
            // Walks backwards so that RemoveAt never shifts entries not yet visited. Because T is
            // a Unity object, == null also removes destroyed objects.
            for (var i = list.Count - 1; i >= 0; --i)
            {
                var element = list[i];
                if (element == null)
                {
                    list.RemoveAt(i);
                }
            }
        }

        public static bool IsAllNull<T>(T[] array) where T : UnityEngine.Object
        {
            // An empty array counts as all null.
            for (var i = 0; i < array.Length; ++i)
            {
                var element = array[i];
                if (element != null)
                {
                    return false;
                }
            }

            return true;
        }

        public static int GetCachedInstanceID(this UnityEngine.Object obj) { return obj.GetInstanceID(); }

        public static bool IsNewThisSession(this UnityEngine.Object obj)
        {
            return obj.GetInstanceID() < 0;
        }
    }
}

/*
 * Records the outcome of trying to add a status effect: a result type, the effect's game data, and
 * optionally the effect instance, a related second instance or a string. Constructors that take an
 * instance throw on null and keep that instance only when the result type counts as added or is
 * Stacked; otherwise only its game data survives. The shared Invalid value carries no data at all.
 */
using System;

using Game.GameData;

namespace Game {
    public struct StatusEffectAddResult {
        public readonly StatusEffectAddResultType ResultType;
        public readonly StatusEffectGameData StatusEffectData;
        public readonly StatusEffectInstance StatusEffect;
        public readonly StatusEffectInstance OtherEffect;
        public readonly string        OtherString;

        /// <summary>
        /// The other instance is stored whatever the result type, and OtherString is set to empty.
        /// </summary>
        public StatusEffectAddResult(StatusEffectAddResultType resultType, StatusEffectInstance instance, StatusEffectInstance otherInstance) {
            if (instance == null)
                throw new ArgumentNullException("instance");

            ResultType = resultType;
            StatusEffectData = instance.GameData;
            // For example, a Stacked result keeps the instance even though WasEffectAdded reports
            // false for it, while any other non-added type leaves StatusEffect null.
            StatusEffect = IsEffectAddedType(resultType) || resultType == Game.StatusEffectAddResultType.Stacked ? instance : null;

            OtherEffect = otherInstance;
            OtherString = String.Empty;
        }

        public StatusEffectAddResult(StatusEffectAddResultType resultType, StatusEffectInstance instance)
            : this(resultType, instance, (StatusEffectInstance)null) { }

        public StatusEffectAddResult(StatusEffectAddResultType resultType, StatusEffectInstance instance, string otherString) {
            if (instance == null) throw new ArgumentNullException("instance");

            ResultType = resultType;
            StatusEffectData = instance.GameData;
            StatusEffect = IsEffectAddedType(resultType) ||  resultType == Game.StatusEffectAddResultType.Stacked ? instance : null;
            OtherEffect = null;
            OtherString = otherString;
        }
        /// <summary>
        /// With no instance given, StatusEffect stays null for every result type, even Success.
        /// </summary>
        public StatusEffectAddResult(StatusEffectAddResultType resultType, StatusEffectGameData data, string otherString = "") {
            ResultType = resultType;
            StatusEffect = null;
            StatusEffectData = data;
            OtherEffect = null;
            OtherString = otherString;
        }
        /// <summary>
        /// Leaves both the effect and its game data null, so callers should check IsValid or the
        /// result type before reading them.
        /// </summary>
        public StatusEffectAddResult(StatusEffectAddResultType resultType) {
            ResultType = resultType;
            StatusEffect = null;
            StatusEffectData = null;
            OtherEffect = null;
            OtherString = String.Empty;
        }

        public bool IsValid {
            get { return ResultType != Game.StatusEffectAddResultType.Invalid; }
        }
        public bool WasEffectAdded {
            get { return IsEffectAddedType(ResultType); }
        }

		/// <summary>
		/// Only Success and ResistedPartially count as added; Stacked is excluded here even though
		/// the constructors keep its instance.
		/// </summary>
		public static bool IsEffectAddedType(StatusEffectAddResultType type) {
			return type == Game.StatusEffectAddResultType.ResistedPartially ||
				   type == Game.StatusEffectAddResultType.Success;
		}

        #region Statics
        /// <summary>
        /// Built from the type-only constructor, so all of its reference fields are null.
        /// </summary>
        public static readonly StatusEffectAddResult Invalid = new StatusEffectAddResult(Game.StatusEffectAddResultType.Invalid);
        #endregion
    }
}

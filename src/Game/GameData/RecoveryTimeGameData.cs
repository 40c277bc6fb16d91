/*
 * A game data object for a recovery time, exposing a display name and a Duration read from a
 * linked RecoveryTimeComponent. AssignComponentLinks must run before the accessors are used; it
 * falls back to RecoveryTimeComponent.Empty when no component is attached.
 */
using Onyx;

namespace Game.GameData
{
    public class RecoveryTimeGameData : GameDataObject
    {
        #region Constants

        public const string DataTypeID = "66de3ba6-c2b7-4ee1-9e80-f64bdb9c93ac";
        public const string BundleName = "attacks";

        #endregion

        #region Static Fields

        static RecoveryTimeGameData s_empty;

        #endregion

        #region Static Properties

        /// <summary>
        /// A shared placeholder created and initialised on first access, hiding the base Empty so
        /// callers get this type.
        /// </summary>
        public static new RecoveryTimeGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RecoveryTimeGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }
        #endregion

        public RecoveryTimeComponent RecoveryTimeComponent { get; private set; }
        #region Unique Methods

        #region Accessors

        public int DisplayName { get { return RecoveryTimeComponent.DisplayName; } }
        public string GetDisplayName() { return RecoveryTimeComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return RecoveryTimeComponent.GetDisplayName(gender); }

        public float Duration { get { return RecoveryTimeComponent.Duration; } }

        #endregion

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // Looked up by type; a missing component is replaced with the empty one, so the
            // accessors read its values instead of going through null.
            RecoveryTimeComponent = GetComponent(typeof(RecoveryTimeComponent))
                                 as RecoveryTimeComponent;
            if (RecoveryTimeComponent == null)
                RecoveryTimeComponent = GameData.RecoveryTimeComponent.Empty;
        }

        #endregion
    }
}

using System.Text;

using Onyx;

namespace Game.GameData
{
    public class BackStabAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "0ac605d6-8485-43ca-b1c1-ef93551424fc";
        public const string BundleName = "abilities";

        private static BackStabAbilityGameData s_empty;
        public static BackStabAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BackStabAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public BackStabAbilityComponent BackStabAbilityComponent { get; private set; }

        /// <summary>
        /// Reads through the linked component, so it gives the Empty component's value when the
        /// data object has no backstab component.
        /// </summary>
        public float ValidRange { get { return BackStabAbilityComponent.ValidRange; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            BackStabAbilityComponent = GetComponent(typeof(BackStabAbilityComponent)) as BackStabAbilityComponent;
            if (BackStabAbilityComponent == null)
            {
                BackStabAbilityComponent = Game.GameData.BackStabAbilityComponent.Empty;
            }
        }

        /// <summary>
        /// The base effects are written first. The backstab range line is then appended after them.
        /// </summary>
        public override void GetAdditionalEffects(System.Text.StringBuilder stringBuilder, GenericAbility instance, UnityEngine.GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

            stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(GuiStrings.BackStabRange), StatBlockUtils.StringKeyColors.Default, TextUtils.FormatDistance(ValidRange)));
        }
    }
}

/*
 * Chant ability data that adds a component holding starting phrases and extends the inherited
 * tooltip text with two things: a delay notice in the prerequisites, and a phrase list under a
 * modifiers heading. AssignComponentLinks must run before StartingPhrases is read, because
 * ChantComponent is null until then. After that call it holds either the found component or
 * ChantComponent.Empty.
 */
using GuiTextMsgId = Game.GuiStrings;
using System.Collections.Generic;
using System.Text;
using Onyx;
using UnityEngine;
using System;

namespace Game.GameData
{
    public class ChantGameData : GenericAbilityGameData
    {
        public new const string DataTypeID = "078e511b-ec45-4993-a3ca-4e1b13f5101d";
        public new const string BundleName = "abilities";

        private static ChantGameData s_empty;

        public ChantGameData()
        {
        }

        /// <summary>
        /// Created once on first read and then shared by every caller, including
        /// ChantGameDataReference when its ID does not resolve.
        /// </summary>
        public static ChantGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ChantGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public ChantComponent ChantComponent
        {
            get;
            private set;
        }

        public List<PhraseGameData> StartingPhrases
        {
            get
            {
                return ChantComponent.StartingPhrases;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            ChantComponent = GetComponent(typeof(ChantComponent)) as ChantComponent;
            if (ChantComponent == null)
            {
                ChantComponent = Game.GameData.ChantComponent.Empty;
            }
        }

        protected override string GetPrerequisiteString(GenericAbility instance, GameObject owner)
        {
            // The delay line appears only for a live Chant whose DelayTimer is above zero; a null
            // instance or a non-Chant ability gets none.
            var chant = instance as Chant;
            var delayText = string.Empty;
            if (chant != null && chant.DelayTimer > 0f)
            {
                delayText = GuiStringTable.Format(GuiTextMsgId.ChantDelay, TextTagging.ColorizeText(GuiStringTable.CombatTime(chant.DelayTimer, "#0.0"), Color.red));
            }
            var prereqs = base.GetPrerequisiteString(instance, owner);
            // Trim drops the joining newline when either part is empty: no delay and base text
            // "Needs X" gives "\nNeeds X", which is trimmed to "Needs X"; both parts empty give an
            // empty string.
            return (delayText + "\n" + prereqs).Trim();
        }

        public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

            stringBuilder.Append(GuiStringTable.GetText(GuiTextMsgId.GuiChantModifiers));
            stringBuilder.AppendLine(":");

            var chant = instance as Chant;
            // A live Chant lists its current phrases; without one, the StartingPhrases from the
            // data are listed, or a single None entry when there are none.
            if (chant != null)
            {
                stringBuilder.AppendLine(chant.GetPhraseList());
            }
            else if (this.StartingPhrases.Count == 0)
            {
                stringBuilder.Append(' ');
                stringBuilder.AppendLine(GuiStringTable.GetText(GuiTextMsgId.GuiNone));
            }
            else
            {
                for (int i = 0; i < this.StartingPhrases.Count; i++)
                {
                    stringBuilder.Append(" • ");
                    stringBuilder.AppendLine(this.StartingPhrases[i].GetName());
                }
            }
        }
    }
}

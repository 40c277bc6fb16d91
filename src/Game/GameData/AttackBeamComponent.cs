/*
 * The settings of a beam attack: how long the beam lasts and how often it pulses its effects, which
 * units it picks as targets (and whether the main target is left out), the visual effects of the
 * beam and its two ends, and the heights above the caster and target that the beam runs between.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Holds only plain values read straight from the JSON, with no IDs to resolve, so Parse alone
    /// fills it.
    /// </summary>
    public class AttackBeamComponent : GameDataComponent
    {
        private static AttackBeamComponent s_empty;
        /// <summary>
        /// Built once on first read and shared by every caller, like AttackBaseComponent.Empty.
        /// </summary>
        public static AttackBeamComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackBeamComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public float BeamDuration { get; private set; }
        public float BeamInterval { get; private set; }
        public TargetType BeamTargets { get; private set; }
        public bool BeamExcludesMainTarget { get; private set; }
        public string LoopingBeamVisualEffect { get; private set; }
        public string CasterSustainedVisualEffect { get; private set; }
        public string TargetSustainedVisualEffect { get; private set; }
        public string BeamEmitterVisualEffect { get; private set; }
        public float CasterOffset { get; private set; }
        public float TargetOffset { get; private set; }

        /// <summary>
        /// Switches on the property name, so names must match exactly and unknown names match no
        /// case and are passed over. The break on EndObject leaves the loop and ends the method at
        /// the first closing brace the loop reads.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch (jsonReader.Value as string)
                    {
                        // .Value throws InvalidOperationException if the JSON gives null, and the
                        // cast to float may round the decimal.
                        case "BeamDuration": BeamDuration = (float)jsonReader.ReadAsDecimal().Value; break;
                        case "BeamInterval": BeamInterval = (float)jsonReader.ReadAsDecimal().Value; break;
                        // Enum.Parse throws ArgumentException on a name TargetType does not
                        // define, which ends the parse.
                        case "BeamTargets": BeamTargets = (TargetType)Enum.Parse(typeof(TargetType), jsonReader.ReadAsString()); break;
                        case "BeamExcludesMainTarget": BeamExcludesMainTarget = bool.Parse(jsonReader.ReadAsString()); break;
                        // The visual effect names are kept as read, so a JSON null leaves them
                        // null.
                        case "LoopingBeamVisualEffect": LoopingBeamVisualEffect = jsonReader.ReadAsString(); break;
                        case "CasterSustainedVisualEffect": CasterSustainedVisualEffect = jsonReader.ReadAsString(); break;
                        case "TargetSustainedVisualEffect": TargetSustainedVisualEffect = jsonReader.ReadAsString(); break;
                        case "BeamEmitterVisualEffect": BeamEmitterVisualEffect = jsonReader.ReadAsString(); break;
                        // Both heights are parsed as decimals and stored as floats.
                        case "CasterOffset": CasterOffset = (float)jsonReader.ReadAsDecimal().Value; break;
                        case "TargetOffset": TargetOffset = (float)jsonReader.ReadAsDecimal().Value; break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

using OEIFormats;

namespace Game.GameData
{
    /// <summary>
    /// Represents an appearance option for a party member's subrace.
    /// </summary>
    public class SubraceAppearanceData : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the SubraceAppearanceData class.
        /// </summary>
        public SubraceAppearanceData()
        {
            
        }

        /// <summary>
        /// Gets the subrace type that the appearance options are for.
        /// </summary>
        public Subrace Subrace { get; private set; }

        /// <summary>
        /// List of available male appearance pieces 
        /// </summary>
        public AppearancePiece[] MaleHeadAppearancePieces { get; set; }
        /// <summary>
        /// List of available female appearance pieces
        /// </summary>
        public AppearancePiece[] FemaleHeadAppearancePieces { get; set; }

        /// <summary>
        /// Gets whether this subrace can have a head hair.
        /// </summary>
        public bool CanHaveHair { get; private set; }
        /// <summary>
        /// Gets whether this subrace can have facial hair.
        /// </summary>
        public bool CanHaveFacialHair { get; private set; }
        /// <summary>
        /// Gets the List of skin colors available.
        /// </summary>
        public List<OEIColor> SkinColors { get; set; }
        /// <summary>
        /// Gets the channel number for Color Channel 1 data.
        /// </summary>
        public CharacterColorChannel ColorChannel1 { get; private set; }
        /// <summary>
        /// Gets the channel number for Color Channel 2 data.
        /// </summary>
        public CharacterColorChannel ColorChannel2 { get; private set; }
        /// <summary>
        /// Gets the List of hair colors available.
        /// </summary>
        public List<OEIColor> HairColors { get; set; }
        /// <summary>
        /// Gets the List of eye colors available.
        /// </summary>
        public List<OEIColor> EyeColors { get; set; }

        #region GameDataStructure Overridden Functions
        /// <summary>
        /// Parses the json text and fill in all the data member variables for this instance.
        /// </summary>
        /// <param name="jsonReader">The jsonTextReader containing the json string.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("Subrace"))
                    {
                        this.Subrace = (Subrace)Enum.Parse(typeof(Subrace), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("MaleHeadAppearancePieces"))
                    {
                        this.MaleHeadAppearancePieces = ParseArray<AppearancePiece>(jsonReader);
                    }
                    else if (propertyName.Equals("FemaleHeadAppearancePieces"))
                    {
                        this.FemaleHeadAppearancePieces = ParseArray<AppearancePiece>(jsonReader);
                    }
                    else if (propertyName.Equals("CanHaveHair"))
                    {
                        this.CanHaveHair = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("CanHaveFacialHair"))
                    {
                        this.CanHaveFacialHair = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SkinColors"))
                    {
                        this.SkinColors = ParseColorArray(jsonReader);
                    }
                    else if (propertyName.Equals("ColorChannel1"))
                    {
                        this.ColorChannel1 = (CharacterColorChannel)Enum.Parse(typeof(CharacterColorChannel), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ColorChannel2"))
                    {
                        this.ColorChannel2 = (CharacterColorChannel)Enum.Parse(typeof(CharacterColorChannel), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HairColors"))
                    {
                        this.HairColors = ParseColorArray(jsonReader);
                    }
                    else if (propertyName.Equals("EyeColors"))
                    {
                        this.EyeColors = ParseColorArray(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return; // Go 1 level back before exiting
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks this customization has the color type specified.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool UsesColorType(CharacterColorType type)
        {
            if (type == CharacterColorType.Skin2)
            {
                return this.ColorChannel2 == CharacterColorChannel.Skin;
            }
            else
            {
                ColorList list = ColorListManager.GetColorList(type, CustomGameDataLookup.GetSubrace(this.Subrace));
                if (list != null)
                    return true;
                else
                    return false;
            }
        }

    }
}

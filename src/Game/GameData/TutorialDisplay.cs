using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Contains all the tutorial information.
    /// </summary>
    public class TutorialDisplay : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the TutorialDisplay class.
        /// </summary>
        public TutorialDisplay()
        {
        }

        #region Data Member Accessors
        /// <summary>
        /// Gets the tutorial text's string id.
        /// </summary>
        public int Text { get; private set; }

        /// <summary>
        /// Gets the StringTableType for this structure's displayed text.
        /// </summary>
        public StringTableType TextStringTable
        {
            get { return StringTableType.Tutorial; }
        }

        /// <summary>
        /// Gets the tutorial text from the string table.
        /// </summary>
        /// <returns>The requested text.</returns>
        public string GetText()
        {
            return StringTableManager.GetText(StringTableType.Tutorial, this.Text);
        }

        /// <summary>
        /// Gets the tutorial text from the string table.
        /// </summary>
        /// <param name="gender">The desired gender of the text.</param>
        /// <returns>The requested text.</returns>
        public string GetText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Tutorial, this.Text, gender);
        }

        /// <summary>
        /// Gets the tutorial art asset path.
        /// </summary>
        public String Image { get; private set; }
        /// <summary>
        /// Gets the tutorial movie asset path.
        /// </summary>
        public String Movie { get; private set; }
        /// <summary>
        /// Gets the tutorial movie width
        /// </summary>
        public int MovieRenderWidth { get; private set; }
        /// <summary>
        /// Gets the tutorial movie height
        /// </summary>
        public int MovieRenderHeight { get; private set; }
        /// <summary>
        /// English Art asset path
        /// </summary>
        public String Image_English { get; private set; }
        /// <summary>
        /// French Art asset path
        /// </summary>
        public String Image_French { get; private set; }
        /// <summary>
        /// German Art asset path
        /// </summary>
        public String Image_German { get; private set; }
        /// <summary>
        /// Italian Art asset path
        /// </summary>
        public String Image_Italian { get; private set; }
        /// <summary>
        /// Korean Art asset path
        /// </summary>
        public String Image_Korean { get; private set; }
        /// <summary>
        /// Polish Art asset path
        /// </summary>
        public String Image_Polish { get; private set; }
        /// <summary>
        /// Portuguese Art asset path
        /// </summary>
        public String Image_Portuguese { get; private set; }
        /// <summary>
        /// Russian Art asset path
        /// </summary>
        public String Image_Russian { get; private set; }
        /// <summary>
        /// Simplified Chinese Art asset path
        /// </summary>
        public String Image_Chinese { get; private set; }
        /// <summary>
        /// Spanish Art asset path
        /// </summary>
        public String Image_Spanish { get; private set; }
        
        #endregion

        #region GameDataStructure Overridden Functions
        /// <summary>
        /// Initializes the object to an empty object.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            this.Text = -1;
        }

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

                    if (propertyName.Equals("Text"))
                    {
                        this.Text = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Image"))
                    {
                        this.Image = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Movie"))
                    {
                        this.Movie = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("MovieRenderWidth"))
                    {
                        this.MovieRenderWidth = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("MovieRenderHeight"))
                    {
                        this.MovieRenderHeight = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Image_English"))
                    {
                        this.Image_English = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_French"))
                    {
                        this.Image_French = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_German"))
                    {
                        this.Image_German = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_Italian"))
                    {
                        this.Image_Italian = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_Korean"))
                    {
                        this.Image_Korean = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_Polish"))
                    {
                        this.Image_Polish = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_Portuguese"))
                    {
                        this.Image_Portuguese = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_Russian"))
                    {
                        this.Image_Russian = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_Chinese"))
                    {
                        this.Image_Chinese = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Image_Spanish"))
                    {
                        this.Image_Spanish = jsonReader.ReadAsString();
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return; // Go 1 level back before exiting
                }
            }
        }
        #endregion
    }
}

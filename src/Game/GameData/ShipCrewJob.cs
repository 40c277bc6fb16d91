/*
 * Holds one crew job definition: its type, the ship location it belongs to, a Gui string id for
 * its name and an icon name. Parse fills these from a JSON reader. GetJobName turns the id into
 * text through StringTableManager, with or without a gender. Empty hands out one shared
 * placeholder whose name id is -1.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipCrewJob : GameDataComponent
    {
        /// <summary>
        /// Null until Empty is first read; every later read returns the same instance.
        /// </summary>
        private static ShipCrewJob s_empty = null;

        public ShipCrewJob() : base()
        {
        }

        public ShipCrewJobType Type { get; private set; }

        public ShipLocation Location { get; private set; }

        public int JobName { get; private set; }

        public StringTableType JobNameStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }

        public string GetJobName()
        {
            return StringTableManager.GetText(JobNameStringTable, JobName);
        }

        public string GetJobName(Gender gender)
        {
            return StringTableManager.GetText(JobNameStringTable, JobName, gender);
        }

        public string Icon { get; private set; }

        public static ShipCrewJob Empty
        {
            get
            {
                if (ShipCrewJob.s_empty == null)
                {
                    ShipCrewJob.s_empty = new ShipCrewJob();
                    ShipCrewJob.s_empty.InitEmptyComponent();
                }
                return ShipCrewJob.s_empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // The placeholder gets name id -1 instead of the int default 0; Type, Location and
            // Icon keep their defaults.
            this.JobName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the first EndObject. Names not matched here leave their property at its
            // default, and a repeated name overwrites the earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    if (str.Equals("Type"))
                    {
                        // Both enum reads are case-sensitive and throw ArgumentException for a
                        // string that names no member.
                        this.Type = (ShipCrewJobType) Enum.Parse(typeof(ShipCrewJobType), jsonReader.ReadAsString());
                    }
                    else if (str.Equals("Location"))
                    {
                        this.Location = (ShipLocation) Enum.Parse(typeof(ShipLocation), jsonReader.ReadAsString());
                    }
                    else if (str.Equals("JobName"))
                    {
                        // .Value throws InvalidOperationException when the JSON value is null.
                        this.JobName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("Icon"))
                    {
                        // Icon stays null when the key is absent.
                        this.Icon = jsonReader.ReadAsString();
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returning here leaves the reader on this object's closing token for the
                    // caller.
                    return;
                }
            }
        }
    }
}

/*
 * Describes a tutorial entry: a string-table id for its title, display and trigger arrays, a
 * condition expression, a follow-up tutorial, a category and several flags. Parse fills these from
 * JSON but stores the follow-up only as a Guid; UpdateReferences must run afterwards to turn that
 * Guid into a TutorialGameData object and let each trigger resolve its own references. Title text
 * is looked up on demand in the Tutorial string table.
 */
using System;
using Onyx;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{

    public class TutorialComponent : GameDataComponent
    {
        // Constructor
        public TutorialComponent() : base()
        {
        }

        /// <summary>
        /// Gets an empty component of this type
        /// </summary>
        public static TutorialComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TutorialComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        private static TutorialComponent s_empty;

        /// <summary>
        /// Title - the main display of the tutorial.
        /// </summary>
        public Int32 Title { get; private set; }

        /// <summary>
        /// Always reports the Tutorial table, the same table both GetTitle overloads pass to the
        /// lookup.
        /// </summary>
        public StringTableType TitleStringTable
        {
            get { return StringTableType.Tutorial; }
        }

        public string GetTitle()
        {
            return StringTableManager.GetText(StringTableType.Tutorial, Title);
        }

        /// <summary>
        /// Same lookup as GetTitle() but passes the gender through to the string table.
        /// </summary>
        public string GetTitle(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Tutorial, Title, gender);
        }

        /// <summary>
        /// Unlike Triggers, Display is not replaced with an empty array by UpdateReferences or
        /// InitEmptyComponent, so it stays null when the data has no Display key.
        /// </summary>
        public TutorialDisplay[] Display { get; set; }


        public TutorialTrigger[] Triggers { get; set; }


        /// <summary>
        /// All things that must be true for tutorial to trigger.
        /// </summary>
        public ConditionalExpression Conditionals { get; private set; }

        /// <summary>
        /// Determines which tutorial should be launched after this one completes.
        /// </summary>
        public TutorialGameData FollowedBy { get; private set; }

        public Guid FollowedByID { get; private set; }

        public bool Soft { get; private set; }

        public bool ShowEvenIfDisabled { get; private set; }

        public TutorialCategoryEnum Category { get; private set; }

        public bool IgnoreAntiSpamTimer { get; private set; }

        /// <see cref="GameDataComponent.UpdateReferences"/> for details
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast makes an unknown id and an object of another type both give null, which
            // the check below replaces with TutorialGameData.Empty, so FollowedBy is not null
            // after this method.
            FollowedBy = gameDataManager.GetGameDataObject(FollowedByID) as TutorialGameData;
            // If we're missing data, default to an empty reference rather than a NULL reference.
            if(FollowedBy == null)
            {
                FollowedBy = TutorialGameData.Empty;
            }

            //Update references for Triggers objects 
            if (Triggers == null)
            {
                // An absent Triggers key leaves the array null; swapping in an empty array lets
                // the loop below and later callers index it without null checks.
                Triggers = new TutorialTrigger[0];
            }
            for (int i = 0; i < Triggers.Length; ++i)
            {
                Triggers[i].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
            FollowedBy = TutorialGameData.Empty;
            Triggers = new TutorialTrigger[0];
            // The empty instance uses title id -1 rather than the default 0.
            Title = -1;
        }

        /// <see cref="GameDataComponent.Parse"/> for details
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loop through the json tokens
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;
                    if (s.Equals("Title"))
                    {
                        this.Title = jsonReader.ReadAsInt32().Value;
                    }
                    else if (s.Equals("Display"))
                    {
                        Display = GameDataObject.ParseArray<TutorialDisplay>(jsonReader);
                    }
                    else if (s.Equals("Triggers"))
                    {
                        Triggers = GameDataObject.ParseArray<TutorialTrigger>(jsonReader);
                    }
                    else if (s.Equals("Conditionals"))
                    {
                        this.Conditionals = GameDataObject.ParseConditional(jsonReader);
                    }
                    else if (s.Equals("FollowedByID"))
                    {
                        // The Guid constructor accepts the usual hex forms, such as 32 digits with
                        // or without hyphens, and throws FormatException on other text.
                        this.FollowedByID = new Guid(jsonReader.ReadAsString());
                    }
                    else if(s.Equals("Soft"))
                    {
                        this.Soft = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("ShowEvenIfDisabled"))
                    {
                        this.ShowEvenIfDisabled = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("Category"))
                    {
                        // Enum.Parse matches a member name case-sensitively, or a numeric string,
                        // and throws ArgumentException for text that is neither.
                        this.Category = (TutorialCategoryEnum)Enum.Parse(typeof(TutorialCategoryEnum), jsonReader.ReadAsString());
                    }
                    else if(s.Equals("IgnoreAntiSpamTimer"))
                    {
                        this.IgnoreAntiSpamTimer = Boolean.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}

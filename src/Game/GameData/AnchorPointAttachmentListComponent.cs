/*
 * Holds a list of anchor point attachments as an array that Parse fills from JSON; this class
 * resolves no links to other data.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnchorPointAttachmentListComponent : GameDataComponent
    {
        #region Public Properties
        public AnchorPointAttachmentItem[] AnchorPointAttachmentList { get; set; }
        #endregion
        #region Private Variables
        private static AnchorPointAttachmentListComponent s_empty;
        #endregion
        #region Constructors
        public AnchorPointAttachmentListComponent() { }
        #endregion
        #region Public Functions
        /// <summary>
        /// Lazily created on first use, with InitEmptyComponent run once, then returned to every
        /// caller.
        /// </summary>
        public static AnchorPointAttachmentListComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AnchorPointAttachmentListComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Only the AnchorPointAttachmentList key is read, via ParseArray; the loop returns at the
        /// first EndObject, and an absent key leaves the array unset.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName.Equals("AnchorPointAttachmentList"))
                        AnchorPointAttachmentList = ParseArray<AnchorPointAttachmentItem>(jsonReader);

                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        #endregion
    }
}

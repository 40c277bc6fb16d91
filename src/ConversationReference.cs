/*
 * Serializable DataReference whose only addition is to report its referenced data type as
 * Conversation.
 */
using Onyx;
using System;

[Serializable]
public class ConversationReference : DataReference
{
    #region Constructors
    public ConversationReference()
    {
    }
    #endregion


    #region Public functions
    public override DataObjectType GetDataType()
    {
        return DataObjectType.Conversation;
    }
    #endregion
}

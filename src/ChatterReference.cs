using System;

using Onyx;

/// <summary>
/// This class represents a reference to a chatter data object.
/// </summary>
[Serializable]
public class ChatterReference : DataReference
{
    #region Constructors

    public ChatterReference()
    {
    }

    #endregion Constructors

    /// <see cref="DataReference.GetDataType"/>
    public override DataObjectType GetDataType()
    {
        return DataObjectType.Chatter;
    }
}

/*
 * Lists six comparison operators numbered 0 to 5, with EqualTo as the zero default, and each has
 * display text.
 */
namespace Game.GameData
{
    public enum Operator
    {
        [System.ComponentModel.Description("Equal To")]
        EqualTo,
        
        [System.ComponentModel.Description("Greater Than")]
        GreaterThan,
        
        [System.ComponentModel.Description("Less Than")]
        LessThan,
        
        /// <summary>
        /// Each of the last three is the negation of one of the first three: NotEqualTo of EqualTo,
        /// GreaterThanOrEqualTo of LessThan, and LessThanOrEqualTo of GreaterThan.
        /// </summary>
        [System.ComponentModel.Description("Not Equal To")]
        NotEqualTo,
        
        [System.ComponentModel.Description("Greater Than Or Equal To")]
        GreaterThanOrEqualTo,
        
        [System.ComponentModel.Description("Less Than Or Equal To")]
        LessThanOrEqualTo,
    }
}

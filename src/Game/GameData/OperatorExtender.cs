/*
 * The symbol shown for a comparison operator in descriptions, e.g. ">=".
 */
namespace Game.GameData
{
    public static class OperatorExtender
    {
        /// <summary>
        /// Extension method, so an Operator value calls op.GetSymbol(); each of the six named
        /// operators maps straight to its symbol.
        /// </summary>
        public static string GetSymbol(this Operator op)
        {
            switch (op)
            {
                case Operator.EqualTo: return "=";
                case Operator.GreaterThan: return ">";
                case Operator.LessThan: return "<";
                case Operator.NotEqualTo: return "!=";
                case Operator.GreaterThanOrEqualTo: return ">=";
                case Operator.LessThanOrEqualTo: return "<=";
                // Any other value falls back to the enum's own text: its member name, or its
                // digits when cast from an unnamed integer.
                default: return op.ToString();
            }
        }
    }
}

/*
 * Names the leaf glyph characters of an ornament font, each leaf in four directions, and
 * GetOrnament wraps one glyph in that font's tag.
 */
namespace Game
{
    using Game.UI;

    public static class EspinosaNovaOrnaments
    {
        public const string LeafAUp      = "E";
        public const string LeafARight   = "F";
        public const string LeafADown    = "G";
        public const string LeafALeft    = "H";
        public const string LeafBUpLeft   = "I";
        public const string LeafBUpRight  = "J";
        public const string LeafBDownRight = "K";
        public const string LeafBDownLeft  = "L";
        public const string LeafCUpLeft    = "M";
        public const string LeafCUpRight   = "N";
        public const string LeafCDownRight = "O";
        public const string LeafCDownLeft  = "P";

        /// <summary>
        /// The font tag is closed here, so text placed after the glyph keeps its own font.
        /// </summary>
        public static string GetOrnament(string character)
        {
            return TextTagging.CreateFontTag(UIDynamicFontManager.FontClass.EspinosaOrnaments) + character + "</font>";
        }
    }
}

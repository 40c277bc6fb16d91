/*
 * Number conversion for int in the invariant or current culture, and display text that the
 * number-hiding challenge can replace (see GuiStringTable.Obfuscate).
 */
using System.Globalization;

public static class IntUtils {
    /// <summary>
    /// Returns false instead of throwing. NumberStyles.Any also accepts whitespace, a sign, group
    /// separators and a currency symbol, so "1,234" gives 1234 here, while ParseInvariant throws on
    /// it.
    /// </summary>
    public static bool TryParseInvariant(string str, out int val) {
        return int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val);
    }

    public static int ParseInvariant(string str) {
        return int.Parse(str, CultureInfo.InvariantCulture);
    }

    public static string ToStringInvariant(this int val) {
        return val.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Uses the current culture, so the text can differ between machines; read it back with that
    /// culture, not with ParseInvariant.
    /// </summary>
    public static string ToStringLocal(this int val) {
        return val.ToString(CultureInfo.CurrentCulture);
    }

    public static string ToStringInvariant(this int val, string format) {
        return val.ToString(format, CultureInfo.InvariantCulture);
    }

    public static string ToStringLocal(this int val, string format) {
        return val.ToString(format, CultureInfo.CurrentCulture);
    }

    public static string ToStringObfuscate(this int val) {
        return Game.GuiStringTable.Obfuscate(val);
    }

    public static string ToStringObfuscate(this int val, string format) {
        return Game.GuiStringTable.Obfuscate(val, format);
    }
}

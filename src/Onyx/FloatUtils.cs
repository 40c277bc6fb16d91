/*
 * Number conversion for float in the invariant or current culture, and display text that the
 * number-hiding challenge can replace (see GuiStringTable.Obfuscate).
 */
using System.Globalization;

public static class FloatUtils {

    public static float ParseInvariant(string str) {
        return float.Parse(str, CultureInfo.InvariantCulture);
    }

    public static string ToStringInvariant(this float val) {
        return val.ToString(CultureInfo.InvariantCulture);
    }

    public static string ToStringLocal(this float val, string format) {
        return val.ToString(format, CultureInfo.CurrentCulture);
    }

    public static string ToStringObfuscate(this float val) {
        return Game.GuiStringTable.Obfuscate(val, "#0.##");
    }

    public static string ToStringObfuscate(this float val, string format) {
        return Game.GuiStringTable.Obfuscate(val, format);
    }
}

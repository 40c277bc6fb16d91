/*
 * Number conversion for uint in the invariant or current culture.
 */
using System.Globalization;

public static class UIntUtils {

    public static string ToStringLocal(this uint val) {
        return val.ToString(CultureInfo.CurrentCulture);
    }

    public static string ToStringLocal(this uint val, string format) {
        return val.ToString(format, CultureInfo.CurrentCulture);
    }
}

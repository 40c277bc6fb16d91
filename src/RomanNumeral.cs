/*
 * Converts integers to Roman numerals. Convert asks an IntToStringCache for each string, and the
 * cache was built with ConvertHelper, which works through the decimal digits and writes letters
 * for each place.
 */
using System;
using System.Text;
using Onyx;
using Math = System.Math;

public static class RomanNumeral
{
    private static IntToStringCache s_cache;
    static RomanNumeral() {
        s_cache = new IntToStringCache(ConvertHelper, 20);
    }
    public static string Convert(int number)
    {
        return s_cache.GetString(number);
    }

    private static string ConvertHelper(OnyxInt number) {
        // Zero has no numeral and returns an empty string.
        if(number == 0) return string.Empty;
        var sb = new StringBuilder();
        var numberString = number.ToString();

        // Position from the right picks the letter set: units, tens and hundreds each have their
        // own one, five and ten letters, e.g. 1994 reads as 1, 9, 9, 4 and gives M, CM, XC, IV,
        // which makes MCMXCIV.
        for(var i = 0; i < numberString.Length; i++) {
            var place = numberString.Length - i;
            if(place == 1) AppendDigit(sb, numberString[i], "I", "V", "X");
            else if(place == 2) AppendDigit(sb, numberString[i], "X", "L", "C");
            else if(place == 3) AppendDigit(sb, numberString[i], "C", "D", "M");
            else {
                // At thousands and above, each digit becomes repeated M, the digit times 10 to the
                // power place minus four, e.g. in 12000 the 1 at place five adds ten M and the 2
                // at place four adds two, twelve in all.
                var numLeft = ((numberString[i] - '0') * (int)(Math.Pow(10, place - 4)));
                for(var j = 0; j < numLeft; j++)
                    sb.Append("M");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Writes one digit in the usual subtractive form: 4 and 9 put one before five or ten, 5 to 8
    /// write five followed by up to three ones, and 0 writes nothing.
    /// </summary>
    private static void AppendDigit(StringBuilder sb, char digit, string one, string five, string ten) {
        switch(digit - '0') {
            case 0:
                return;
            case 1:
                sb.Append(one);
                return;
            case 2:
                sb.Append(one);
                sb.Append(one);
                return;
            case 3:
                sb.Append(one);
                sb.Append(one);
                sb.Append(one);
                return;
            case 4:
                sb.Append(one);
                sb.Append(five);
                return;
            case 5:
                sb.Append(five);
                return;
            case 6:
                sb.Append(five);
                sb.Append(one);
                return;
            case 7:
                sb.Append(five);
                sb.Append(one);
                sb.Append(one);
                return;
            case 8:
                sb.Append(five);
                sb.Append(one);
                sb.Append(one);
                sb.Append(one);
                return;
            case 9:
                sb.Append(one);
                sb.Append(ten);
                return;
        }
    }
}

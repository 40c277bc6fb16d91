/*
 * Converts colours between Unity's Color and Color32 and the OEIColor type, reads and writes
 * single channels, compares colours with a tolerance, and packs or unpacks 8-bit channels into a
 * uint in a chosen byte order. A null OEIColor yields white. ToHex and FromHex use matching shifts
 * for each supported TextureFormat, so unpacking with the same format returns the packed channels;
 * any other format throws NotImplementedException.
 */
using System;
using OEIFormats;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

using Math = System.Math;

using TextureFormat = UnityEngine.TextureFormat;

namespace Onyx
{
    public static class ColorUtilities
    {
        public static Color Color (this OEIColor color)
        {
            // A null OEIColor maps to opaque white instead of throwing.
            if (color == null)
            {
                return UnityEngine.Color.white;
            }

            return new Color(color.R, color.G, color.B, color.A);
        }
        public static OEIColor Color(Color color)
        {
            return new OEIColor(color.a, color.r, color.g, color.b);
        }

        public static Color32 Color32(OEIColor color)
        {
            if (color == null)
            {
                return UnityEngine.Color.white;
            }

            // Each channel is scaled to 0..255 and rounded by Math.Round, which sends halves to
            // the even neighbour: 0.5 gives 127.5, then 128. A channel outside 0..1, such as 1.2
            // giving 306, makes Convert.ToByte throw OverflowException.
            return new Color32(Convert.ToByte(Math.Round(color.R * 255f)),
                Convert.ToByte(Math.Round(color.G * 255f)),
                Convert.ToByte(Math.Round(color.B * 255f)),
                Convert.ToByte(Math.Round(color.A * 255f)));
        }

        public static bool Approximately (UnityEngine.Color a, UnityEngine.Color b)
        {
            // Alpha is not compared; r, g and b must each differ by less than 1/128, about 0.0078,
            // so 0.50 and 0.505 match but 0.50 and 0.51 do not.
            return Mathf.Abs(a.r - b.r) < (1f / 128f) &&
                   Mathf.Abs(a.g - b.g) < (1f / 128f) &&
                   Mathf.Abs(a.b - b.b) < (1f / 128f);
        }

        public static float GetChannel (this Color color, TextureChannel channel)
        {

            switch (channel)
            {
                case TextureChannel.R: return color.r;
                case TextureChannel.G: return color.g;
                case TextureChannel.B: return color.b;
                case TextureChannel.A: return color.a;

                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Color is a struct, so the channel is set on a copy and the caller must use the returned
        /// value; an unknown channel throws.
        /// </summary>
        public static Color SetChannel (this Color color, TextureChannel channel, float value)
        {
            switch (channel)
            {
                case TextureChannel.R: color.r = value; break;
                case TextureChannel.G: color.g = value; break;
                case TextureChannel.B: color.b = value; break;
                case TextureChannel.A: color.a = value; break;

                default: throw new NotImplementedException();
            }

            return color;
        }

        /// <summary>
        /// Packs one channel per byte with the first-named channel in the lowest byte: for RGBA32,
        /// r=0x11, g=0x22, b=0x33, a=0x44 gives 0x44332211.
        /// </summary>
        public static uint ToHex (UnityEngine.Color32 color, TextureFormat format = TextureFormat.RGBA32)
        {
            switch (format)
            {
                case TextureFormat.ARGB32:
                    return color.a
                        | (((uint)color.r) << 8)
                        | (((uint)color.g) << 16)
                        | (((uint)color.b) << 24);

                case TextureFormat.BGRA32:
                    return color.b
                        | (((uint)color.g) << 8)
                        | (((uint)color.r) << 16)
                        | (((uint)color.a) << 24);

                case TextureFormat.RGBA32:
                    return color.r
                        | (((uint)color.g) << 8)
                        | (((uint)color.b) << 16)
                        | (((uint)color.a) << 24);

                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Packs only r, g and b with b in the lowest byte, leaving the top byte zero.
        /// </summary>
        public static uint ToHexBGR24 (UnityEngine.Color32 color)
        {
            return color.b
                | (((uint)color.g) << 8)
                | (((uint)color.r) << 16);
        }
        /// <summary>
        /// Reverses ToHex for the same format; the Color32 result converts to Color, giving
        /// channels in 0..1.
        /// </summary>
        public static UnityEngine.Color FromHex(uint hex, TextureFormat format = TextureFormat.RGBA32)
        {
            switch (format)
            {
                case TextureFormat.ARGB32:
                    return new UnityEngine.Color32(
                        (byte)((hex >> 8) & 0xFF),
                        (byte)((hex >> 16) & 0xFF),
                        (byte)((hex >> 24) & 0xFF),
                        (byte)((hex) & 0xFF));

                case TextureFormat.BGRA32:
                    return new UnityEngine.Color32(
                        (byte)((hex >> 16) & 0xFF),
                        (byte)((hex >> 8) & 0xFF),
                        (byte)((hex) & 0xFF),
                        (byte)((hex >> 24) & 0xFF));

                case TextureFormat.RGBA32:
                    return new UnityEngine.Color32(
                        (byte)((hex) & 0xFF),
                        (byte)((hex >> 8) & 0xFF),
                        (byte)((hex >> 16) & 0xFF),
                        (byte)((hex >> 24) & 0xFF));

                default:
                    throw new NotImplementedException();
            }
        }
        
        /// <summary>
        /// Reads r from bits 16-23, g from 8-15 and b from 0-7; the top byte is ignored and alpha
        /// is fixed at 255.
        /// </summary>
        public static UnityEngine.Color FromHexBGR24(uint hex)
        {
            return new UnityEngine.Color32(
                (byte)((hex >> 16) & 0xFF),
                (byte)((hex >> 8) & 0xFF),
                (byte)((hex) & 0xFF),
                255);
        }
    }
}

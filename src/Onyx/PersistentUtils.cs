/*
 * Helpers that write and read single values for save data in two forms: raw binary through
 * BinaryWriter and BinaryReader, and hand-built JSON fragments appended to a StringBuilder, with
 * one StreamWriter overload. Each binary Read method consumes exactly what the matching Write
 * produced, so callers must read fields in the same order and types they wrote. The JSON writers
 * emit only a "name":value fragment or a bracket; commas, braces and newlines come from the
 * separate structural helpers, which the caller must interleave.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Onyx
{
    internal static class PersistentUtils
    {
        #region Writers
        public static void WriteBool( this BinaryWriter writer, bool value )
        {
            writer.Write( value );
        }

        /// <summary>
        /// JSON values, numbers and bools included, are written as quoted strings via ToString,
        /// e.g. true becomes "IsOn":"True"; the property name is inserted without escaping.
        /// </summary>
        public static void WriteJsonBool( this StringBuilder writer, string propertyName, bool value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }

        public static bool ReadBool( this BinaryReader reader )
        {
            return reader.ReadBoolean();
        }

        public static void WriteBytes( BinaryWriter writer, byte[] value )
        {
            writer.Write( value );
        }

        public static void WriteByte( BinaryWriter writer, byte value )
        {
            writer.Write( value );
        }

        public static void WriteJsonByte( StringBuilder writer, string propertyName, byte value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }

        public static void WriteJsonByte( StreamWriter writer, string propertyName, byte value )
        {
            writer.Write( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }

        public static byte ReadByte( BinaryReader reader )
        {
            return reader.ReadByte();
        }

        /// <summary>
        /// Returns fewer than count bytes when the stream ends first.
        /// </summary>
        public static byte[] ReadByte( BinaryReader reader, int count )
        {
            return reader.ReadBytes( count );
        }

        /// <summary>
        /// Stores the color through ColorUtilities as RGBA32 hex; ReadColor reads it back as one
        /// UInt32, so both sides must use the same format.
        /// </summary>
        public static void WriteColor( BinaryWriter writer, Color value )
        {
            writer.Write( ColorUtilities.ToHex( value, TextureFormat.RGBA32 ) );
        }

        public static void WriteJsonColor( StringBuilder writer, string propertyName, Color value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, ColorUtilities.ToHex( value, TextureFormat.RGBA32 ).ToString() ) );
        }

        public static Color ReadColor( BinaryReader reader )
        {
            return ColorUtilities.FromHex( reader.ReadUInt32(), TextureFormat.RGBA32 );
        }
        
        /// <summary>
        /// Picks the write width from the enum's underlying type; unboxing a boxed enum to exactly
        /// that type is allowed, so an enum backed by byte writes one byte and one backed by long
        /// writes eight. Any other underlying type throws NotSupportedException.
        /// </summary>
        public static void WriteEnum( this BinaryWriter writer, object value )
        {
            var enumType = System.Enum.GetUnderlyingType( value.GetType() );
            
            switch ( enumType ) {
                case System.Type intType when intType == typeof( int ):
                    writer.Write( ( int ) value );
                    break;
                case System.Type intType when intType == typeof( uint ):
                    writer.Write( ( uint ) value );
                    break;
                case System.Type intType when intType == typeof( byte ):
                    writer.Write( ( byte ) value );
                    break;
                case System.Type intType when intType == typeof( sbyte ):
                    writer.Write( ( sbyte ) value );
                    break;
                case System.Type intType when intType == typeof( short ):
                    writer.Write( ( short ) value );
                    break;
                case System.Type intType when intType == typeof( ushort ):
                    writer.Write( ( ushort ) value );
                    break;
                case System.Type intType when intType == typeof( long ):
                    writer.Write( ( long ) value );
                    break;
                case System.Type intType when intType == typeof( ulong ):
                    writer.Write( ( ulong ) value );
                    break;
                default:
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Writes the enum's name via ToString rather than its number, unlike the binary form.
        /// </summary>
        public static void WriteJsonEnum( this StringBuilder writer, string propertyName, object value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }

        /// <summary>
        /// Returns the boxed underlying integer, not a value of the enum type; a caller that needs
        /// the enum must convert it, e.g. with Enum.ToObject.
        /// </summary>
        public static object ReadEnum( this BinaryReader reader, System.Type type )
        {
            System.Type underlyingType = System.Enum.GetUnderlyingType( type );
            switch ( underlyingType ) {
                case System.Type intType when intType == typeof( int ):
                    return reader.ReadInt32();
                case System.Type intType when intType == typeof( uint ):
                    return reader.ReadUInt32();
                case System.Type intType when intType == typeof( byte ):
                    return reader.ReadByte();
                case System.Type intType when intType == typeof( sbyte ):
                    return reader.ReadSByte();
                case System.Type intType when intType == typeof( short ):
                    return reader.ReadInt16();
                case System.Type intType when intType == typeof( ushort ):
                    return reader.ReadUInt16();
                case System.Type intType when intType == typeof( long ):
                    return reader.ReadInt64();
                case System.Type intType when intType == typeof( ulong ):
                    return reader.ReadUInt64();
                default:
                    throw new System.NotSupportedException();
            }
        }

        public static void WriteFloat( this BinaryWriter writer, float value )
        {
            writer.Write( value );
        }

        public static void WriteJsonFloat( this StringBuilder writer, string propertyName, float value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }

        public static float ReadFloat( this BinaryReader reader )
        {
            return reader.ReadSingle();
        }

        public static void WriteGuid( this BinaryWriter writer, System.Guid value )
        {
            // ToByteArray gives exactly 16 bytes, the count ReadGuid reads back.
            byte[] bytes = value.ToByteArray();
            writer.Write( bytes );
        }

        public static void WriteJsonGuid( this StringBuilder writer, string propertyName, System.Guid value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }

        public static System.Guid ReadGuid( this BinaryReader reader )
        {
            // At end of stream ReadBytes returns fewer than 16 bytes, the Guid constructor rejects
            // that array, and Guid.Empty is returned instead.
            byte[] bytes = reader.ReadBytes( 16 );
            try {
                return new System.Guid( bytes );
            } catch {
                return System.Guid.Empty;
            }
        }

        public static void WriteInt( this BinaryWriter writer, int value )
        {
            writer.Write( value );
        }

        public static void WriteJsonInt( this StringBuilder writer, string propertyName, int value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }

        public static int ReadInt( this BinaryReader reader )
        {
            return reader.ReadInt32();
        }

        /// <summary>
        /// Binary order is w, x, y, z, matching ReadQuaternion; the JSON form lists x, y, z, w.
        /// </summary>
        public static void WriteQuaternion( BinaryWriter writer, Quaternion value )
        {
            PersistentUtils.WriteFloat( writer, value.w );
            PersistentUtils.WriteFloat( writer, value.x );
            PersistentUtils.WriteFloat( writer, value.y );
            PersistentUtils.WriteFloat( writer, value.z );
        }

        public static void WriteJsonQuaternion( StringBuilder writer, string propertyName, Quaternion value )
        {
            writer.Append( string.Format( "\"{0}\":{{ \"x\":\"{1}\", \"y\":\"{2}\", \"z\":\"{3}\", \"w\":\"{4}\" }}", propertyName, value.x, value.y, value.z, value.w ) );
        }

        public static Quaternion ReadQuaternion( BinaryReader reader )
        {
            Quaternion val;
            val.w = PersistentUtils.ReadFloat( reader );
            val.x = PersistentUtils.ReadFloat( reader );
            val.y = PersistentUtils.ReadFloat( reader );
            val.z = PersistentUtils.ReadFloat( reader );
            return val;
        }

        /// <summary>
        /// BinaryWriter prefixes the string with its length, which ReadString uses to know how many
        /// bytes to consume.
        /// </summary>
        public static void WriteString( BinaryWriter writer, string value )
        {
            writer.Write( value );
        }

        /// <summary>
        /// JsonConvert.ToString quotes and escapes the value itself, so unlike the other writers no
        /// quotes are placed around it here.
        /// </summary>
        public static void WriteJsonString( StringBuilder writer, string propertyName, string value )
        {
            writer.Append( string.Format( "\"{0}\":{1}", propertyName, JsonConvert.ToString( value ) ) );
        }

        public static string ReadString( BinaryReader reader )
        {
            return reader.ReadString();
        }

        public static void WriteUint( BinaryWriter writer, uint value )
        {
            writer.Write( value );
        }

        public static void WriteJsonUint( StringBuilder writer, string propertyName, uint value )
        {
            writer.Append( string.Format( "\"{0}\":\"{1}\"", propertyName, value.ToString() ) );
        }


        public static uint ReadUint( BinaryReader reader )
        {
            return reader.ReadUInt32();
        }


        /// <summary>
        /// Each component is a 4-byte float, so a Vector2 takes 8 bytes and a Vector3 12.
        /// </summary>
        public static void WriteVector2( BinaryWriter writer, Vector2 value )
        {
            PersistentUtils.WriteFloat( writer, value.x );
            PersistentUtils.WriteFloat( writer, value.y );
        }

        public static void WriteJsonVector2( StringBuilder writer, string propertyName, Vector2 value )
        {
            writer.Append( string.Format( "\"{0}\":{{ \"x\":\"{1}\", \"y\":\"{2}\" }}", propertyName, value.x, value.y ) );
        }

        public static Vector2 ReadVector2( BinaryReader reader )
        {
            Vector2 val;
            val.x = PersistentUtils.ReadFloat( reader );
            val.y = PersistentUtils.ReadFloat( reader );
            return val;
        }

        public static void WriteVector3( BinaryWriter writer, Vector3 value )
        {
            PersistentUtils.WriteFloat( writer, value.x );
            PersistentUtils.WriteFloat( writer, value.y );
            PersistentUtils.WriteFloat( writer, value.z );
        }

        /// <summary>
        /// Writes the name and colon, then the unnamed overload adds the braces, e.g. "pos":{
        /// "x":"1", "y":"2", "z":"3" }.
        /// </summary>
        public static void WriteJsonVector3( StringBuilder writer, string propertyName, Vector3 value )
        {
            writer.Append( string.Format( "\"{0}\":", propertyName ) );
            WriteJsonVector3( writer, value );
        }

        /// An unnamed vector, as an element of an array.
        public static void WriteJsonVector3( StringBuilder writer, Vector3 value )
        {
            writer.Append( string.Format( "{{ \"x\":\"{0}\", \"y\":\"{1}\", \"z\":\"{2}\" }}", value.x, value.y, value.z ) );
        }

        public static Vector3 ReadVector3( BinaryReader reader )
        {
            Vector3 val;
            val.x = PersistentUtils.ReadFloat( reader );
            val.y = PersistentUtils.ReadFloat( reader );
            val.z = PersistentUtils.ReadFloat( reader );
            return val;
        }

        /// <summary>
        /// Opens a named array; the caller writes the elements and the WriteJsonComma calls between
        /// them, then WriteJsonArrayEnd closes it.
        /// </summary>
        public static void WriteJsonArrayBegin( this StringBuilder writer, string propertyName )
        {
            writer.Append( string.Format( "\"{0}\":[", propertyName ) );
        }

        public static void WriteJsonArrayEnd( this StringBuilder writer )
        {
            writer.Append( "]" );
        }

        public static void WriteJsonObjectBegin( this StringBuilder writer )
        {
            writer.Append( "{ " );
        }

        public static void WriteJsonObjectEnd( this StringBuilder writer )
        {
            writer.Append( " }" );
        }

        public static void WriteJsonComma( this StringBuilder writer )
        {
            writer.Append( ", " );
        }

        public static void WriteJsonNewline( StringBuilder writer )
        {
            writer.Append( "\n" );
        }

        /// <summary>
        /// Quoted and escaped by JsonConvert, for string elements inside an array.
        /// </summary>
        public static void WriteJsonArrayValue( this StringBuilder writer, string value )
        {
            writer.Append( JsonConvert.ToString( value ) );
        }

        /// <summary>
        /// Key and value are both formatted with ToString inside quotes, without escaping.
        /// </summary>
        public static void WriteJsonKeyValuePair( StringBuilder writer, object key, object value )
        {
            writer.Append( string.Format( "{{ \"Key\":\"{0}\", \"Value\":\"{1}\" }}", key, value ) );
        }
        #endregion
    }
}

/*
 * Field attribute that names the numbered placeholders of a format string, exposing the names by
 * index and as a tooltip.
 */
using System;
using System.Text;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class FormatStringKeyAttribute : PropertyAttribute
{
    private string[] m_Keys;

    /// <summary>
    /// Takes object params but throws ArgumentException for any entry that is not a string, null
    /// included.
    /// </summary>
    public FormatStringKeyAttribute(params object[] keys)
    {
        m_Keys = new string[keys.Length];
        for (var i = 0; i < keys.Length; ++i)
        {
            var str = keys[i] as string;
            if (str != null)
            {
                m_Keys[i] = str;
            }
            else
            {
                throw new ArgumentException("Keys must be strings.", "keys");
            }
        }
    }

    public int GetKeyCount()
    {
        return m_Keys.Length;
    }

    public string GetKey(int index)
    {
        return m_Keys[index];
    }

    /// <summary>
    /// Writes one line per key, e.g. keys "name" and "count" give "{0}: name" then "{1}: count",
    /// with no newline after the last.
    /// </summary>
    public string GetTooltip()
    {
        StringBuilder sb = new StringBuilder();
        for(var i = 0; i < m_Keys.Length; ++i)
        {
            sb.Append('{');
            sb.Append(i);
            sb.Append("}: ");
            sb.Append(m_Keys[i]);
            if(i < m_Keys.Length-1)
            {
                sb.AppendLine();
            }
        }
        return sb.ToString();
    }
}

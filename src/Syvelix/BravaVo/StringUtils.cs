/*
 * Raw conversions between strings and bytes at two bytes per UTF-16 char in machine order, plus
 * extensions that take a string's head or tail.
 */
using UnityEngine;

using System;

namespace Syvelix.BravaVo
{
    public class StringUtils
    {
        // Constructor
        private StringUtils()
        {
        }

        public static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            // "AB" becomes four bytes; a null string throws at str.Length.
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length / sizeof(char)];
            // An odd byte count makes the copy larger than the char buffer, and Buffer.BlockCopy
            // throws.
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
    }

    public static class StringExtension
    {
        public static string GetEndingCharacters(this string source, int tail_length)
        {
            // Example: "123456789" with 4 gives "6789"; a length at or past the string's length
            // returns it whole.
            if (tail_length >= source.Length)
                return source;
                
            return source.Substring(source.Length - tail_length);
        }

        public static string GetStartingCharacters(this string source, int length)
        {
            if (length >= source.Length)
                return source;

            return source.Substring(0, length);
        }
    }
}

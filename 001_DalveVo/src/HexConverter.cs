/*
 * Converts between hex text and byte arrays. StrToHex parses pairs of hex digits into a buffer the
 * caller supplies and returns how many bytes it wrote. The two HexToStr overloads render bytes as
 * uppercase two-digit hex; the second walks a two-dimensional array row by row.
 */
#define TestMode

using System;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO.Ports;
using System.Net.NetworkInformation;

namespace DalveVo
{
    class HexConverter
    {
        public static int StrToHex(string hexStr, byte[] HexArr)
        {
            // An odd trailing digit is ignored: "A1B" gives i = 1 and converts only "A1".
            int i = hexStr.Length / 2;
            int j = 0;
            try
            {
                for (j = 0; j < i; j++)
                {
                    HexArr[j] = Convert.ToByte(hexStr.Substring(j * 2, 2), 16);

                    if (j >= HexArr.Length)
                        break;
                }
                return j;
            }
            catch
            {
                // An invalid digit pair lands here, and so does a string with more pairs than
                // HexArr can hold, so 0 also signals failure. Callers compare the count with the
                // length they expect.
                return 0;
            }
        }

        public static string HexToStr(byte[] HexArr, int LenofByte)
        {
            string str = "";

            for (int i = 0; i < LenofByte; i++)
            {
                // Each byte becomes exactly two characters, so byte 10 appends "0A".
                str = str + HexArr[i].ToString("X2");
            }
            return str;
        }

        public static string HexToStr(byte[,] HexArr)
        {
            string str = "";

            for (int i = 0; i < HexArr.GetLength(0); i++)
            {
                for (int j = 0; j < HexArr.GetLength(1); j++)
                {
                    str = str + HexArr[i,j].ToString("X2");
                }
            }

            return str;
        }
    }
}

/*
 * Formats numbers in short form: it divides by 1000 until the value is below 1000, then appends a
 * suffix letter from Tail.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NumberT
{
    static readonly string Tail = "KMBTQ";
    public static string NumberToShort(this ulong self, string format = "0.0")
    {
        return NumberToShort((float)self, format);
    }
    public static string NumberToShort(this float self, string format = "0.0")
    {
        float t = self;
        int tailIndex = -1;
        // Division stops at the last letter, so very large values keep more digits in front of it.
        while (t >= 1000 && tailIndex < Tail.Length - 1)
        {
            t /= 1000;
            tailIndex++;
        }
        string r = "";
        // Near-whole values drop the decimal part of the format, so 1000 gives "1K" while 1500
        // gives "1.5K" with the default "0.0".
        if (t % 1 <= 0.001f)
        {
            // 整数的去掉小数部分 此处整数指的是中间的进行几次的整数部分格式化
            if (format.Contains("."))
            { 
                int dotIndex = format.IndexOf('.');
                format = format.Remove(dotIndex);
            }
        }
        r = t.ToString(format);
        if (tailIndex >= 0)
        {
            return r + Tail[tailIndex];
        }
        return r;
    }
}

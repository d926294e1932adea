/*
 * Extension methods on strings for table values. StringToFloatArray reads a list of numbers such
 * as the per-hit damage rates "0.5,0.5" of the character animation table; ',' and '|' both
 * separate values, and an empty or missing value gives an empty array.
 */
using System;
using System.Globalization;

public static class StringExtension
{
    public static float[] StringToFloatArray(this string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new float[0];
        }

        string[] temp = value.Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries);
        float[] result = new float[temp.Length];

        for (int i = 0; i < temp.Length; ++i)
        {
            result[i] = float.Parse(temp[i].Trim(), CultureInfo.InvariantCulture);
        }

        return result;
    }
}

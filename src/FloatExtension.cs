/*
 * Shows scores under 1000 with one decimal, e.g. 999.94 becomes "999.9", and truncates larger
 * ones: 1234.7 becomes "1234".
 */
using UnityEngine;

public static class FloatExtension {
    public static string FormatScore(this float score) {
		if (score < 1000) return score.ToString("0.0");
        	return ((int)score).ToString();
    }
}

/*
 * Turns a currency amount into a short label. The amount is clamped to 0–999999999, counts of up
 * to five digits print in full, and longer ones are cut to their leading digits plus a unit letter
 * from GetUnit, with one decimal kept in some cases by GetFormating.
 */
using UnityEngine;

public class CurrencyFormatter
{
    private const int MAX_AMOUNT = 999999999;
    public const int THRESHOLD_1_DIGIT_COUNT = 5;
    private const int THOUSAND_TRIALING_ZEROS = 3;
    private const int THRESHOLD_2_DIGIT_COUNT = 6;
    private const int THRESHOLD_3_DIGIT_COUNT = 9;
    private const int THRESHOLD_4_DIGIT_COUNT = 12;
    private const int THRESHOLD_5_DIGIT_COUNT = 15;
    private const string THRESHOLD_1_FORMATING = "###0";
    private const string THRESHOLD_FORMATING = "{0}{1}";
    private const string STARTING_VALUE = "0";

    private const string THOUSAND_KEY = "THOUSAND_KEY";
    private const string MILLION_KEY = "MILLION_KEY";
    private const string BILLION_KEY = "BILLION_KEY";
    private const string TRILLION_KEY = "TRILLION_KEY";

    public static string GetPriceString(int amount)
    {
        // Negative amounts become 0 and anything above nine nines is capped, so at most nine
        // digits reach the checks below.
        int clampedAmount = Mathf.Clamp(amount, 0,  MAX_AMOUNT);
        string amountString = clampedAmount.ToString();
        int digitCount = amountString.Length;
        if (digitCount <= THRESHOLD_1_DIGIT_COUNT)
        {
            // The format has no group separator, so 12345 prints as "12345".
            return clampedAmount.ToString(THRESHOLD_1_FORMATING);
        }
        else if (digitCount <= THRESHOLD_2_DIGIT_COUNT)
        {
            return GetFormating(amount, THOUSAND_KEY, THOUSAND_TRIALING_ZEROS);
        }
        else if (digitCount <= THRESHOLD_3_DIGIT_COUNT)
        {
            // Example: 25000000 has eight digits, so six are dropped and it becomes "25M".
            return GetFormating(clampedAmount, MILLION_KEY, THRESHOLD_2_DIGIT_COUNT);
        }
        else if (digitCount <= THRESHOLD_4_DIGIT_COUNT)
        {
            return GetFormating(amount, BILLION_KEY, THRESHOLD_3_DIGIT_COUNT);
        }
        else if (digitCount <= THRESHOLD_5_DIGIT_COUNT)
        {
            return GetFormating(amount, TRILLION_KEY, THRESHOLD_4_DIGIT_COUNT);
        }
        else
        {
            return STARTING_VALUE;
        }
    }

    private static string GetFormating(int amount, string unitKey, int numberOfTrailingZero)
    {
        string unit = GetUnit(unitKey);
        string amountString = amount.ToString();
        // The decimal form applies only when exactly one digit sits above the dropped ones, and
        // then only from 1.1 units up. 1500000 keeps "15", gets a point as "1.5" and ends as
        // "1.5M", while 1050000 falls to the else branch as "1M".
        bool isFloatThreshold = numberOfTrailingZero + 1 == amountString.Length;
        bool isRoundingThreshold = amount >= Mathf.Pow(10, numberOfTrailingZero - 1) * 11;
        if (isFloatThreshold && isRoundingThreshold)
        {
            amountString = amountString.Substring(0, amountString.Length - numberOfTrailingZero + 1);
            amountString = amountString.Insert(1, ".");
        }
        else
        {
            amountString = amountString.Substring(0, amountString.Length - numberOfTrailingZero);
        }
        return string.Format(THRESHOLD_FORMATING, amountString, unit);
    }

    private static string GetUnit(string unitKey)
    {
        switch (unitKey)
        {
            case THOUSAND_KEY:
                return "k";
            case MILLION_KEY:
                return "M";
            case BILLION_KEY:
                return "G";
            case TRILLION_KEY:
                return "B";
            default:
                // Unknown keys yield no suffix.
                return string.Empty;
        }
    }

}

/*
 * Empty currency type; pony data defaults to it and sorts it first.
 */
using UnityEngine;

public class BitCurrency : PocketPonyPurchaseCurrency
{
}

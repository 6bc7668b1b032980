/*
 * Empty currency subclass with no members, told apart only by its type.
 */
using UnityEngine;

public class GemCurrency : PocketPonyPurchaseCurrency
{
}

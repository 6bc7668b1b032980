/*
 * Declares XP as an empty ICurrency type with no members.
 */
using TelraTia.VirtualCurrencies;

public class XPCurrency : ICurrency { }

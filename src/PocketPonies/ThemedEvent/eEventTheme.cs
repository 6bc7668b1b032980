using System.Collections.Generic;

namespace PocketPonies.ThemedEvent
{
    /// <summary>
    /// The themes of themed events.
    /// </summary>
    public class eEventTheme : TypeSafeEnum
    {
        public static readonly eEventTheme NONE = new eEventTheme();

        /// <summary> Every theme, NONE left out. </summary>
        public static readonly List<eEventTheme> ALL = new List<eEventTheme>();

        public static implicit operator eEventTheme(string value)
        {
            return CastedImplicitOperator<eEventTheme>(value);
        }

        public static implicit operator string(eEventTheme typeSafeEnum)
        {
            return typeSafeEnum.Value;
        }
    }
}

/*
 * Declares the overworld flow states as TypeSafeEnum instances, with implicit conversions to and
 * from their string values so they can be stored and passed around as strings.
 */
namespace PocketPonies.Overworld
{
    /// <summary>
    /// The states of the overworld's flow, played in turn once the location shows.
    /// </summary>
    public class eOverworldFlowStateId : TypeSafeEnum
    {
        public static readonly eOverworldFlowStateId FTUX = new eOverworldFlowStateId();
        public static readonly eOverworldFlowStateId GRINDING_FTUX = new eOverworldFlowStateId();
        public static readonly eOverworldFlowStateId UPSELL = new eOverworldFlowStateId();
        public static readonly eOverworldFlowStateId FINAL_MASTER_REVEAL = new eOverworldFlowStateId();

        public static implicit operator eOverworldFlowStateId(string value)
        {
            return CastedImplicitOperator<eOverworldFlowStateId>(value);
        }

        public static implicit operator string(eOverworldFlowStateId typeSafeEnum)
        {
            // Converting a null instance throws NullReferenceException.
            return typeSafeEnum.Value;
        }
    }
}

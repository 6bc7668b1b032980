namespace PocketPonies.Overworld
{
    /// <summary>
    /// A character giving its missions: once the player reaches it, its dialog opens.
    /// </summary>
    public class ChallengeEntity : EntityBase
    {
        public ChallengeEntityData Data { get { return (ChallengeEntityData)EntityData; } }

        protected override void OnPlayerArrived()
        {
            FlowConstants.GoToCharacterDialog(m_Location.LocationData.LocationId, Data.NPCId);
        }
    }
}

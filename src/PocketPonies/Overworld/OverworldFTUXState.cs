namespace PocketPonies.Overworld
{
    /// <summary>
    /// The first hallway tutorial: the pony walks on its own to Twilight Sparkle, whose dialog then opens.
    /// </summary>
    public class OverworldFTUXState : OverworldFlowState
    {
        public override void OnBegin()
        {
            base.OnBegin();

            if (!m_IsDone)
            {
                OverworldFlowContext.Location.AllChallengeEntities.Find(entity => entity.Data.NPCId == eOverworldNPCId.TWILIGHT_SPARKLE).WalkPlayerTo();
            }
        }

        protected override bool ShouldPlay()
        {
            return SaveManager.Instance.Hallway1FTUX;
        }
    }
}

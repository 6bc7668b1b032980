namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The touchable part of a pony on the prep shelf (and of its clone in a slot). A pony already
    /// chosen, or one that fits no slot, makes no clone.
    /// </summary>
    public class PocketPonyCPTouchableComponent : BaseCPTouchableComponent
    {
        /// <summary>
        /// The shelf entry of the pony; a clone shares its original's.
        /// </summary>
        public PonyShelfVisualsController PonyVisualController { get; set; }

        public ePocketPonyId PonyId { get { return PonyVisualController.PonyId; } }

        public override string ItemId { get { return PonyId; } }

        public override void OnSelection(bool isSelected)
        {
            base.OnSelection(isSelected);

            if (!m_IsClone)
            {
                PonyVisualController.OnSelection(isSelected);
            }
        }

        protected override bool CanCreateClone()
        {
            return base.CanCreateClone() && !IsSelected && PonyVisualController.IsAvailable;
        }

        /// <summary>
        /// The clone shares the shelf entry; the shelf pony's own visual hides while its clone is out.
        /// </summary>
        protected override void CreateClonedObject()
        {
            base.CreateClonedObject();
            ((PocketPonyCPTouchableComponent)m_Clone).PonyVisualController = PonyVisualController;
            PonyVisualController.OnCloned(true);
            PlaySnapSFX();
        }
    }
}

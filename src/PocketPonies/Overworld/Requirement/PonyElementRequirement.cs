namespace PocketPonies.Overworld.Requirement
{
    /// <summary>
    /// A pony must be of the specified element.
    /// </summary>
    public class PonyElementRequirement : PonyRequirement
    {
        private eElementId m_ElementId;

        public PonyElementRequirement(eElementId elementId)
        {
            m_ElementId = elementId;
        }

        public eElementId ElementId { get { return m_ElementId; } }
    }
}

using System.Collections.Generic;

namespace TelraTia.PackDefinitionModule
{
    /// <summary>
    /// A store pack: its name (the store's product id) and the items it holds.
    /// </summary>
    public class Pack
    {
        public Pack(string name, List<string> items)
        {
            Name = name;
            Items = items;
        }

        public string Name { get; private set; }

        public List<string> Items { get; private set; }
    }
}

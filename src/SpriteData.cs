using System;

/// <summary>
/// One sprite of an atlas, as TorriDex lists it by name.
/// </summary>
[Serializable]
public class SpriteData
{
    public string name;
}

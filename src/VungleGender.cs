/// <summary>   The Ad Gender/Age groups </summary>
public enum VungleGender
{
    /// <summary>
    /// None is -1, so the default value 0 means Male, not None.
    /// </summary>
    None = -1,
    Male = 0,
    Female = 1
}

/// <summary>
/// A shine swept across a screenshot of what it lies over (a title with its outline). Clean lets the
/// screenshot go once the shine is no longer needed; nothing is captured here, so the shine only stops and hides.
/// </summary>
public class ShineScreenshot : Shine
{
    public void Clean()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }
}

/// <summary>
/// A data server reply: its text, or an error.
/// </summary>
public class DataServerRequest
{
    public bool DidError { get; set; }

    public string Data { get; set; }
}

/// <summary>
/// Pairs a notification key with its argument array; equality compares the keys and the array
/// reference, so arrays with equal contents still differ.
/// </summary>
public struct sNotification
{
    public string Key;
    public object[] args;

    public sNotification(string key, params object[] parameters)
    {
        Key = key;
        args = parameters;
    }

    public override bool Equals(object obj)
    {
        return Key == ((sNotification)obj).Key && args == ((sNotification)obj).args;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

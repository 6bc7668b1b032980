/// <summary>
/// Something observers register with to be told of its changes.
/// </summary>
public interface ISubject
{
  void RegisterObserver(SubjectObserver observer);
  void UnregisterObserver(SubjectObserver observer);
  void NotifyObservers(object args);
}

/// <summary>
/// Called when a ListWithChangedEvent gains or loses elements.
/// </summary>
public delegate void ChangedEventHandler();

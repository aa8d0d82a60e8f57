/// <summary>
/// A callback type taking no arguments and returning nothing.
/// </summary>
public delegate void ChangedEventHandler();

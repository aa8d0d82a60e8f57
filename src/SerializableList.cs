using System;
using System.Collections.Generic;

/// <summary>
/// A list that XmlSerializer writes and reads as part of the saved data.
/// </summary>
[Serializable]
public class SerializableList<T> : List<T>
{
	public SerializableList()
	{
	}

	public SerializableList(int capacity) : base(capacity)
	{
	}
}

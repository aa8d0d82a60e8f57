/*
 * Carries the prefab a getter chose in GO to GeneratePrefabAt, and finds prefabs in the
 * generator's Prefabs by name or type, returning the first match or null.
 */
using System.Collections.Generic;

public class GeneratorHelper
{
	public Generator generator;
	public GeneratedObject GO;

	public GeneratorHelper(Generator generator)
	{
		this.generator = generator;
	}

	public void setGO(GeneratedObject go)
	{
		GO = go;
	}

	public GeneratedObject getPrefab(string name)
	{
		List<GeneratedObject> prefabs = generator.Prefabs;
		for (int i = 0; i < prefabs.Count; i++)
			if (prefabs[i] != null && prefabs[i].name == name)
				return prefabs[i];
		return null;
	}

	public T getPrefab<T>() where T : GeneratedObject
	{
		List<GeneratedObject> prefabs = generator.Prefabs;
		for (int i = 0; i < prefabs.Count; i++)
			if (prefabs[i] is T)
				return prefabs[i] as T;
		return null;
	}
}

/*
 * Loads every DataForMine asset under a Resources folder once, either from Awake or lazily on the
 * first lookup, and keeps them as a sorted list and as a dictionary keyed by asset name. The
 * flawless mine is loaded separately by its own resource name, outside the folder scan.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinesInstanceManager : FunSingleton<MinesInstanceManager>
{
	private bool WasLoaded;
	public DataForMine flawlessMine;
	public static string flawlessMineName = "flawlessMine";
	public List<DataForMine> _LoadedResources;
	public Dictionary<string, DataForMine> _LoadedToDictionary = new Dictionary<string, DataForMine>();
	public string loadFolder = "ItemsAndRecipes";

	protected override void Awake()
	{
		base.Awake();
		if (!WasLoaded)
		{
			LoadResources();
		}
	}

	private void LoadResources()
	{
		if (!WasLoaded)
		{
			// Set before loading, so every later call skips the scan.
			WasLoaded = true;
			_LoadedResources = new List<DataForMine>();
			object[] array = Resources.LoadAll(loadFolder, typeof(DataForMine));
			object[] array2 = array;
			foreach (object obj in array2)
			{
				DataForMine dataForMine = (DataForMine)obj;
				_LoadedResources.Add(dataForMine);
				// Dictionary.Add throws if two assets share a name.
				_LoadedToDictionary.Add(dataForMine.name, dataForMine);
			}
			_LoadedResources.Sort();
			flawlessMine = Resources.Load<DataForMine>(flawlessMineName);
		}
	}

	public List<DataForMine> GetAllReferences()
	{
		if (!WasLoaded)
		{
			LoadResources();
		}
		return _LoadedResources;
	}

	public DataForMine GetReference(string mineName)
	{
		if (!WasLoaded)
		{
			LoadResources();
		}
		// An unknown name yields null rather than an exception.
		return (!_LoadedToDictionary.ContainsKey(mineName)) ? null : _LoadedToDictionary[mineName];
	}

	public bool containReference(string mineName)
	{
		if (!WasLoaded)
		{
			LoadResources();
		}
		return _LoadedToDictionary.ContainsKey(mineName);
	}
}

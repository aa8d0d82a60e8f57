/*
 * Startup component that hides its listed objects and can wipe all PlayerPrefs on Awake, then
 * loads the loading scene once, on the fifth frame.
 */
using UnityEngine;

public class Starter : MonoBehaviour
{
	private int counter;

	public GameObject[] items;

	public bool deleteSave;

	private void Awake()
	{
		for (int i = 0; i < this.items.Length; i++)
		{
			this.items[i].SetActive(false);
		}
		if (this.deleteSave)
		{
			Debug.Log("deleting");
			PlayerPrefs.DeleteAll();
		}
	}

	private void Update()
	{
		this.counter++;
		if (this.counter == 5)
		{
			// Moving the counter past 5 makes the scene load fire only once.
			this.counter = 6;
			Application.LoadLevel("LoadingScene");
		}
	}
}

/*
 * Activates the first rating stars and tints every star sprite with one color chosen by the
 * rating.
 */
using UnityEngine;

public class StarSetter : MonoBehaviour {

	public GameObject[] Stars;

	public int settedStars;

	public static Color[] starColors = new Color[]{new Color(255.0f/255.0f,229.0f/255.0f,16.0f/255.0f),new Color(255.0f/255.0f,229.0f/255.0f,16.0f/255.0f),new Color(131.0f/255.0f,1.0f,0.0f/255.0f),new Color(2.0f/255.0f,204.0f/255.0f,1.0f),new Color(1.0f,0.0f,180.0f/255.0f)};
	public void setStars(int rating)
	{
		settedStars = rating;
		for (int i = 0; i < Stars.Length; i++) {
			Stars[i].SetActive(i<rating);
			UISprite sprite = Stars[i].GetComponent<UISprite>();
			// Ratings 1 and 2 share the first color. Ratings below 1 or above 5 leave the sprite
			// colors unchanged.
			if(sprite!=null && rating-1 <starColors.Length  && rating >0)
			{
				sprite.color = starColors[rating-1];
			}
		}
	}
}

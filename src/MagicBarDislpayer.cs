/*
 * Shows a row of flask sprites whose fill levels are tweened up or down. gamePreset must run
 * first: it clones the bottle template as needed, keeps the fills, flasks and tweens lists
 * index-aligned, and sets how many flasks are in use. updateFlasks then tweens the first num
 * flasks toward full and the remaining used ones toward empty. unfillInTime drains every used
 * flask one after another.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicBarDislpayer : MonoBehaviour {

	private int used = 7;
	public Vector3 xMove = new Vector3 ( 38 , 0 , 0 );

	public Transform bottle;
	List<UISprite> fills;
	List<GameObject> flasks;
	List<TweenFillAmount> tweens;

	public void gamePreset ( int num ) {
		used = num;
		if ( flasks == null ){
		 	flasks = new List<GameObject>();
		}
		if ( fills == null ) {
			fills = new List<UISprite>();
		}
		
		if ( tweens == null ) {
			tweens = new List<TweenFillAmount>();
		}

		// Only flasks beyond those already built are created, so a later call with a smaller num
		// reuses the lists. Index 0 is the bottle template itself, and each clone sits i times
		// xMove to its right; with the default xMove, flask 3 is 114 units along x.
		for ( int i = flasks.Count ; i < num ; i++ ) {

			Transform currF;
			if ( i != 0 ) {
				currF = (Transform)GameObject.Instantiate ( bottle );
				currF.parent = bottle.parent;
				currF.localScale = Vector3.one;
				currF.localRotation = Quaternion.identity;
				currF.localPosition = bottle.localPosition + ( xMove * (float)i );
			} else {
				currF = bottle;
			}


			// Backgrounds take even depths (2i) and fills odd depths (2i+1), so each fill draws
			// just above its own background.
			currF.FindChild ( "bg" ).GetComponent<UISprite>().depth = i * 2;
			fills.Add( currF.FindChild( "over" ).GetComponent<UISprite>() );
			fills[fills.Count -1].depth = 1 + i * 2;

			flasks.Add ( currF.gameObject );
			tweens.Add ( TweenFillAmount.Begin ( fills[ fills.Count-1 ].gameObject , 0 , 0 , 0) );
		}

		for ( int i = 0 ; i < num ; i++ ){
			flasks[i].SetActive ( true );
			fills[i].fillAmount = 0;
		}
		for ( int i = num ; i < flasks.Count ; i++ ){
			flasks[i].SetActive ( false );
		}


	}

	public void updateFlasks ( int num ) {



		for ( int i = 0 ; i < num && i < used ; i++ ) {

			if ( fills[i].fillAmount < 1 ) {
				// A tween already running toward full is left alone. The time value passed scales
				// with the missing fill: an empty flask gets 0.2 and a half-full one 0.1.
				if ( tweens[i].enabled && tweens[i].to >= 1 ) continue;
				tweens[i] = TweenFillAmount.Begin ( fills[i].gameObject , ( 1 - fills[i].fillAmount ) * ( 1f / 5 ) , 1 , 0 );
			} else {
				tweens[i].enabled = false;
			}
		}

		for ( int i = num ; i < used ; i++ ) {
			if ( fills[i].fillAmount > 0 ) {
				if ( tweens[i].enabled && tweens[i].to <= 0 ) continue;
				
				tweens[i] = TweenFillAmount.Begin ( fills[i].gameObject , (fills[i].fillAmount) * ( 1f / 5 ) , 0 , 0 );
			} else {
				tweens[i].enabled = false;
			}
		}
	}

	public void unfillInTime ( float time ) {
		float per = time / used;
		// Each used flask gets an equal share of time, and the last flask starts first. With time
		// 7 and used 7, flask 6 starts at once and flask 0 after a delay of 6.
		for ( int i = used - 1 ; i >= 0 ; i-- ) {
			tweens[i] = TweenFillAmount.Begin ( fills[i].gameObject , per , 0 , per * ( used - 1 - i) );
		}
	}
}

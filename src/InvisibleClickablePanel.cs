/*
 * A UI Graphic that draws nothing yet accepts every raycast over it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class InvisibleClickablePanel : Graphic {

    public override bool Raycast(Vector2 sp, Camera eventCamera){
		return true;
	}	

	protected override void OnFillVBO(List<UIVertex> vbo){

	}
}

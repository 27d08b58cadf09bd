/*
 * On Start, applies order as a sorting order once. For UI it enables override sorting on this
 * object's Canvas, adding one if absent. Otherwise it sets sortingOrder on every Renderer in its
 * children.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour
{
	public int order;
	public bool isUI = true;

	void Start ()
	{
        if(isUI)
        {
            Canvas canvas = GetComponent<Canvas>();
            if(canvas==null)
            {
                canvas = this.gameObject.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
		    canvas.sortingOrder = order;
        }
        else
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach(var item in renderers)
            {
                item.sortingOrder = order;
            }
        }
	}
}

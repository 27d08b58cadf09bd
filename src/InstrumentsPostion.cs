/*
 * Places three instrument widgets in one of two layouts. ResetPostion picks SetLeft when
 * PlayerSetting.UseLeftSpdUp is set and SetRight otherwise. The two layouts mirror each other on
 * x, and the second widget sits at the same spot in both.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

public class InstrumentsPostion : MonoBehaviour {

	[SerializeField]
	private GameObject Instrument1;

	[SerializeField]
	private GameObject Instrument2;

	[SerializeField]
	private GameObject Instrument3;

	void Start ()
	{
	    
	}
	
	void Update () {
		
	}

	public void ResetPostion()
	{
		if(PlayerSetting.UseLeftSpdUp)
		{
			SetLeft();
		}
		else
		{
			SetRight();
		}
	}

	public void SetLeft()
	{
	    Instrument1.gameObject.transform.localPosition = new Vector3(140,-20);
	    Instrument2.gameObject.transform.localPosition = new Vector3(0, 150);
	    Instrument3.gameObject.transform.localPosition = new Vector3(110, 100);
	}

	public void SetRight()
	{

        Instrument1.gameObject.transform.localPosition = new Vector3(-140, -20);
        Instrument2.gameObject.transform.localPosition = new Vector3(0, 150);
        Instrument3.gameObject.transform.localPosition = new Vector3(-110, 100);
    }
}

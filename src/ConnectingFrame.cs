/*
 * Shows a "connecting" indicator. Start sets the tip text, and every frame the image spins
 * clockwise. SetActive toggles the object and moves it to the front when shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectingFrame : MonoBehaviour
{
    public Image ImgConnecting;
    public Text TxtConnecting;

	// Use this for initialization
	void Start ()
    {
        TxtConnecting.text = Game.Constant.CONNECTING_TIP;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (gameObject.activeSelf && ImgConnecting)
        {
            // Turns 256 degrees per second, scaled by the smoothed frame time.
            ImgConnecting.transform.localRotation *= Quaternion.Euler(0, 0, -256 * Time.smoothDeltaTime);
        }
	}

    public void SetActive(bool active)
    {
        if (gameObject.activeSelf != active)
        {
            gameObject.SetActive(active);
            if (active)
            {
                transform.SetAsLastSibling();
            }
        }
    }
}

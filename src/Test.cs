using UnityEngine;

/// <summary>
/// Every frame re-encodes Lastresult into the encoded texture; Start always sets it, so this never
/// idles.
/// </summary>
public class Test : MonoBehaviour {

	public Texture2D encoded; // texture to store encoded matrix
	public string Lastresult;
	// Use this for initialization
	void Start () {
		encoded = new Texture2D(256, 256);
		
		Lastresult = "http://www.google.com"; // fake text to encod
		
	}
	// Update is called once per frame
	void Update () {
		if (Lastresult != null)
		{
			var color32 = Encode(Lastresult, encoded.width, encoded.height);
			encoded.SetPixels32(color32);
			// Uploads the new pixels to the GPU; without it the drawn texture stays unchanged.
			encoded.Apply();
		}
	}
	
	/// <summary>
	/// Size comes from the texture so the array fits SetPixels32, which needs width*height entries
	/// (256*256 = 65536).
	/// </summary>
	private  static Color32[] Encode(string textForEncoding, int width, int height) {
		var writer = new ZXing.BarcodeWriter {
			Format = ZXing.BarcodeFormat.QR_CODE,
				Options = new ZXing.QrCode.QrCodeEncodingOptions(){
				Height = height,
					Width = width
			}
		};
		
		return writer.Write(textForEncoding);
	}
	
	void OnGUI() {
		//Draw texture to display in game play
		GUI.DrawTexture(new Rect(100, 100, 256, 256), encoded);
	}
}

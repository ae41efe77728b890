using UnityEngine;
using System.Collections;

public class FPSDisplay : MonoBehaviour
{
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval

	public bool updateColor = true; // Do you want the color to change if the FPS gets low

	public float frequency = 0.5F; // The update frequency of the fps

	private Color color = Color.white; // The color of the GUI, depending of the FPS ( G >= 30, R > 10, Y otherwise )

	public Rect startRect = new Rect(10, 10, 75, 50); // The rect the FPS-display starts with

	private GUIStyle style; // The style the text will be displayed at.
	private string sFPS = "0";

	void Start()
	{
		StartCoroutine(FPS());

		int width = Screen.width;
		int hight = Screen.height;
		
		// A full-width strip 2% of the screen high. At a height of 1080 that is 21 pixels.
		startRect = new Rect(0, 0, width, hight * 2 / 100);
	}


	void Update()
	{
		// timeScale divided by the scaled deltaTime gives the real-time frame rate. Timescale 0.5
		// with deltaTime 0.008 gives 62.5.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}

	IEnumerator FPS()
	{
		while (true)
		{
			// Averages over the last interval. Zero frames gives 0 rather than a division by zero.
			float fps = frames > 0 ? accum / frames : 0f;

			sFPS = Mathf.RoundToInt(fps).ToString();

			color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);

			accum = 0.0F;
			frames = 0;

			yield return new WaitForSeconds(frequency);
		}
	}

	void OnGUI()
	{

		// Built once on the first draw. The font is 4% of the screen height at that moment, so 43
		// at a height of 1080.
		if (style == null)
		{
			style = new GUIStyle();
			style.alignment = TextAnchor.UpperRight;
			style.fontSize = Screen.height * 4 /100;
			style.fontStyle = FontStyle.Bold;
		}
		style.normal.textColor = (updateColor) ? color : Color.white;

		GUI.Label(startRect, sFPS, style);
	}
}

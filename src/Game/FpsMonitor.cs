/*
 * Shows the frame rate. It counts frames, and once more than updateInterval seconds of real time
 * have passed, it divides the count by the elapsed time and starts a new window; the label shows
 * the last result on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class FpsMonitor : MonoBehaviour
    {
        public float updateInterval = 0.5F;

        private double lastInterval;
        private int frames = 0;
        private float fps;

        private Text text;

        // Use this for initialization
        void Start()
        {
            // This is the screen width in units where the height equals Constant.SCREEN_HEIGHT, so
            // the label is placed 96 units in from the left edge.
            float size = Screen.width * Constant.SCREEN_HEIGHT / Screen.height;
            transform.localPosition = new Vector3(-size / 2.0f + 96.0f, 192f, 0);
            text = gameObject.GetComponent<Text>();
            lastInterval = Time.realtimeSinceStartup;
            frames = 0;
        }

        // Update is called once per frame
        void Update()
        {

            ++frames;
            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > lastInterval + updateInterval)
            {
                fps = (float)(frames / (timeNow - lastInterval));
                frames = 0;
                lastInterval = timeNow;
            }

            text.text = "fps: " + fps.ToString("f2");
        }
    }
}

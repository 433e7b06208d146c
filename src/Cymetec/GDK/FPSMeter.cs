using UnityEngine;

namespace Cymetec.GDK 
{
    public class FPSMeter 
    {
        private float accum = 0; // FPS accumulated over the interval
        private int frames = 0; // Frames drawn over the interval
        private float timeleft; // Left time for current interval
        private float updateInterval = 0.5f; // Update the FPS 2 times /sec
        private string text = string.Empty;

        public FPSMeter()
        {
            timeleft = updateInterval;
        }

        public void Update()
        {
            // Interval ended - update GUI text and start new interval
            timeleft -= Time.deltaTime;
            // Adds the scaled instantaneous rate, so a time scale of 0.5 at 60 frames per second
            // counts as 30.
            accum += Time.timeScale/Time.deltaTime;
            ++frames;
            // The reading is the mean of per-frame rates, not frames divided by time: frames of 10
            // ms and 40 ms give (100 + 25) / 2 = 62.5, not 40.
            if( timeleft <= 0.0 )
            {
                float fps = accum/frames;
                text = string.Format("{0:F0} FPS",fps);
                timeleft = updateInterval;
                accum = 0.0F;
                frames = 0;
            }
        }

        public string GetFPS()
        {
            return text;
        }
    }
}

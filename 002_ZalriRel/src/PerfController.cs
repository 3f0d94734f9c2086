/*
 * Measures update and draw times and prints them with five free text lines. Callers bracket work
 * with StartTimeEvent and EndTimeEvent, picking a PerfTimeControl slot by the PerfData value. The
 * start stores the ticks and counts the event, and the end adds the elapsed milliseconds. Once per
 * second Updater turns slots 0 and 1 into averages, and Drawer shows slot 1's count as FPS
 * alongside both averages.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ZalriRel
{
    public class PerfTimeControl
    {
        public TimeSpan Last;
        public double TimeAmount;
        public uint Count;
        public uint LastCount;
        public double AverageTime;

        /// <summary>
        /// Turns the window's totals into an average and starts a new window: 60 events totalling
        /// 300 ms give AverageTime 5 and LastCount 60. With no events, 0 divided by 0 in double
        /// arithmetic gives NaN rather than an exception.
        /// </summary>
        public void SetAverage()
        {
            this.AverageTime = this.TimeAmount / this.Count;
            this.LastCount = this.Count;
            this.Count = 0;
            this.TimeAmount = 0;
        }
    }

    public class PerfomanceMonitor : Drawable2DEntity
    {
        public SpriteFont Font1; 
        public SpriteFont Font2;

        public TimeSpan LastUpdate;
        public TimeSpan LastDraw;

        PerfTimeControl[] _timecontrol = new PerfTimeControl[3];

        public string[] CustomString = new string[5];

        TimeSpan elapsedTime = TimeSpan.Zero; 
        public PerfomanceMonitor(Engine game, ContentManager content)
            : base(game, null)
        {
            this._timecontrol[0] = new PerfTimeControl();
            this._timecontrol[1] = new PerfTimeControl();
            this._timecontrol[2] = new PerfTimeControl();

            for (int a = 0; a < 5; a++)
                CustomString[a] = "";

        }
        protected override void Updater(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second keeps any overshoot, so later windows stay aligned to
                // real elapsed time.
                elapsedTime -= TimeSpan.FromSeconds(1);
                this._timecontrol[0].SetAverage();
                this._timecontrol[1].SetAverage();
            }


        }
        protected override void Drawer(Camera2D cam)
        {
            this.Engine.GraphicsDevice.Viewport = cam.Viewport;
            string s = "FPS: " + this._timecontrol[1].LastCount.ToString() 
                + " Update Time: " + this._timecontrol[0].AverageTime.ToString("F3")
                + " DrawTime: " + this._timecontrol[1].AverageTime.ToString("F3") 
                + " Components: " + this.Engine.Components.Count

                + "\n Custom 1: " + this.CustomString[0]
                + "\n Custom 2: " + this.CustomString[1]
                + "\n Custom 3: " + this.CustomString[2]
                + "\n Custom 4: " + this.CustomString[3]
                + "\n Custom 5: " + this.CustomString[4] + "\n";
                
                
            // Same text drawn twice, offset by one pixel, giving a black shadow under the yellow
            // text. It is queued on the camera's foreground, so it lands over what the camera draws.
            cam.DrawString(this.Font1, s, new Vector2(11, 6), Color.Black);
            cam.DrawString(this.Font1, s, new Vector2(12, 7), Color.Yellow);
        }

        public void StartTimeEvent(DateTime dateTime, PerfData data)
        {
            // The full date and time, so a measurement crossing midnight or a month end still
            // gives the time it took.
            this._timecontrol[(int)data].Last = new TimeSpan(dateTime.Ticks);
            // Counted at the start, so an event that never ends still counts but adds no time.
            this._timecontrol[(int)data].Count++;
        }

        public void EndTimeEvent(DateTime dateTime, PerfData data)
        {
            TimeSpan diff = new TimeSpan(dateTime.Ticks);
            // Adds this event's duration in milliseconds; a second end call for one start adds
            // time again, measured from the same start.
            this._timecontrol[(int)data].TimeAmount += (diff.TotalMilliseconds - this._timecontrol[(int)data].Last.TotalMilliseconds);
        }
       
        
    }
}

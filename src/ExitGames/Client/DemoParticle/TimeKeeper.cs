/*
 * Limits how often work runs, using a millisecond interval read from Environment.TickCount.
 * Callers poll ShouldExecute and call Reset after doing the work.
 */
using System;
using UnityEngine;


namespace ExitGames.Client.DemoParticle
{
    public class TimeKeeper
    {
        private bool shouldExecute = false;
        private int lastExecutionTime = Environment.TickCount;

        public TimeKeeper(int interval)
        {
            this.IsEnabled = true;
            this.Interval = interval;
        }


        public int Interval { get; set; }

        public bool IsEnabled { get; set; }

        public bool ShouldExecute
        {
            // Example: with Interval 100 and a Reset at tick 5000, this turns true from tick 5101.
            // Setting it to true forces it on until the next Reset.
            get { return this.IsEnabled && (this.shouldExecute || Environment.TickCount - this.lastExecutionTime > this.Interval); }
            set { this.shouldExecute = value; }
        }

        public void Reset()
        {
            this.shouldExecute = false;
            this.lastExecutionTime = Environment.TickCount;
        }
    }
}

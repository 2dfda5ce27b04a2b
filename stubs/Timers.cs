// Stand-in for PascalABC.NET's Timers unit (no registry serves it): a timer that calls its procedure
// on the window's thread, built on WPF's DispatcherTimer.
using System;
using System.Windows.Threading;

namespace Timers
{
	public class Timer
	{
		internal DispatcherTimer timer=new DispatcherTimer();

		public Timer(int ms, Action proc)
		{
			timer.Interval=TimeSpan.FromMilliseconds(ms);
			timer.Tick+=(sender,e)=>proc();
		}

		public void Start()
		{
			timer.Start();
		}

		public void Stop()
		{
			timer.Stop();
		}

		public bool Enabled
		{
			get { return timer.IsEnabled; }
		}

		/// <summary>In milliseconds; a running timer keeps running</summary>
		public int Interval
		{
			get { return (int)timer.Interval.TotalMilliseconds; }
			set { timer.Interval=TimeSpan.FromMilliseconds(value); }
		}
	}
}

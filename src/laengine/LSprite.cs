/*
 * Plays named frame animations for an image placed on a 48-pixel grid, so cell (2,3) starts at
 * pixel (96,144). AddAnim stores animations, and PlayAnim picks one and starts the shared timer,
 * which calls NextFrame and then ShowFrame. PlayAnim must run before NextFrame, which reads
 * current.
 */
using System.Collections.Generic;
using WPFObjects;

namespace LAEngine
{
	public class SpriteAnim
	{
		public string[] frames;
		public int delay;
		public bool loop;
		public CompletionCallback onEnd;
	}

	/// <summary>Покадровая анимация в клетке сетки (x*48, y*48)</summary>
	public class LSprite
	{
		internal Dictionary<string,SpriteAnim> anims=new Dictionary<string,SpriteAnim>();
		internal SpriteAnim current;
		internal int frame;
		internal PictureWPF picture;
		internal Timers.Timer timer;
		internal bool visible=true;

		public LSprite(int x, int y, string anim, string[] frames, int delay=160, bool loop=true)
		{
			AddAnim(anim,frames,delay,loop);
			picture=new PictureWPF(x*48,y*48,frames[0]);
			timer=new Timers.Timer(delay,NextFrame);
		}

		public void AddAnim(string name, string[] frames, int delay, bool loop=true, CompletionCallback onEnd=null)
		{
			SpriteAnim a=new SpriteAnim();
			a.frames=frames;
			a.delay=delay;
			a.loop=loop;
			a.onEnd=onEnd;
			// Reusing a name overwrites the earlier animation.
			anims[name]=a;
		}

		public void PlayAnim(string name)
		{
			// An unknown name throws KeyNotFoundException.
			current=anims[name];
			frame=0;
			ShowFrame();
			// The interval is set for each animation because the constructor used only the first
			// one's delay.
			timer.Interval=current.delay;
			timer.Start();
		}

		/// <summary>Неповторяемая анимация останавливается на последнем кадре и вызывает onEnd, который может уничтожить спрайт</summary>
		internal void NextFrame()
		{
			// With three frames the index runs 0, 1, 2, then wraps to 0 if looping, otherwise
			// stays on 2.
			if (frame<current.frames.Length-1) frame++;
			else if (current.loop) frame=0;
			else
			{
				timer.Stop();
				if (current.onEnd!=null) current.onEnd();
				return;
			}
			ShowFrame();
		}

		internal void ShowFrame()
		{
			LAEngine.ChangePicture(ref picture,current.frames[frame]);
			// ChangePicture may return a new object, so the stored visibility is copied onto it.
			picture.Visible=visible;
		}

		public System.Windows.Point Pos
		{
			get { return picture.LeftTop; }
			set { picture.MoveTo(value.X,value.Y); }
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				visible=value;
				picture.Visible=value;
			}
		}

		public bool PtInside(double x, double y)
		{
			return LAEngine.PtInside(x,y,picture);
		}

		public void Destroy()
		{
			timer.Stop();
			picture.Destroy();
		}
	}
}

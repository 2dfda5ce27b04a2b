/*
 * Draws a button from two images under img/ui/. A left click inside it shows the pressed image,
 * fires OnClick and starts a timer set to 150 that restores the normal image. Every button stays
 * subscribed to the global mouse-down event until Destroy removes it.
 */
using WPFObjects;

namespace LAEngine
{
	/// <summary>Кнопка из картинок img/ui/: нажатие левой кнопкой мыши показывает вторую картинку и вызывает OnClick</summary>
	public class LAButton
	{
		internal PictureWPF picture;
		internal string image;
		internal string pressedImage;
		internal string text;
		internal Timers.Timer releaseTimer;

		public event ButtonAction OnClick;

		public string Text
		{
			get { return text; }
			set
			{
				text=value;
				picture.Text=value;
			}
		}

		public LAButton(int x, int y, string image, string pressedImage)
		{
			this.image="img/ui/"+image;
			this.pressedImage="img/ui/"+pressedImage;
			picture=LAEngine.ApplyFontSettings(new PictureWPF(x,y,this.image)) as PictureWPF;
			releaseTimer=new Timers.Timer(150,Release);
			WPFObjects.WPFObjects.OnMouseDown+=OnPress;
		}

		internal void ShowPicture(string file)
		{
			// ChangePicture can replace the picture through ref, so font settings and text are
			// applied again to whatever object results.
			LAEngine.ChangePicture(ref picture,file);
			LAEngine.ApplyFontSettings(picture);
			picture.Text=text;
		}

		internal void Release()
		{
			releaseTimer.Stop();
			ShowPicture(image);
		}

		internal void OnPress(double x, double y, int mousebutton)
		{
			// Every button hears every mouse-down, so clicks with other buttons or outside this
			// picture are dropped here.
			if (mousebutton!=1 || !LAEngine.PtInside(x,y,picture)) return;
			ShowPicture(pressedImage);
			releaseTimer.Start();
			if (OnClick!=null) OnClick();
		}

		public void Destroy()
		{
			releaseTimer.Stop();
			WPFObjects.WPFObjects.OnMouseDown-=OnPress;
			picture.Destroy();
		}
	}
}

// Stand-in for PascalABC.NET's WPFObjects unit (no registry serves it), built on WPF: the game's window,
// a Canvas of its client size, and the pictures and rectangles placed on it. Only the members the game calls.
// The window is created and shown on the thread that first uses it; everything runs on that thread.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using GraphWPF;

namespace WPFObjects
{
	public class GameWindow
	{
		internal Window window=new Window();
		internal Canvas canvas=new Canvas();

		public string Caption
		{
			get { return window.Title; }
			set { window.Title=value; }
		}

		public bool IsFixedSize
		{
			get { return window.ResizeMode==ResizeMode.NoResize; }
			set { window.ResizeMode=value ? ResizeMode.NoResize : ResizeMode.CanResize; }
		}

		/// <summary>The size of the client area</summary>
		public void SetSize(double w, double h)
		{
			canvas.Width=w;
			canvas.Height=h;
		}

		public void CenterOnScreen()
		{
			window.UpdateLayout();
			window.Left=(SystemParameters.WorkArea.Width-window.ActualWidth)/2;
			window.Top=(SystemParameters.WorkArea.Height-window.ActualHeight)/2;
		}
	}

	public static class WPFObjects
	{
		public static GameWindow Window=new GameWindow();
		/// <summary>Once a frame, with the seconds since the last one</summary>
		public static event Action<double> OnDrawFrame;
		/// <summary>x, y in the window; button 1 is the left, 2 the right</summary>
		public static event Action<double,double,int> OnMouseDown;
		public static event Action<Key> OnKeyDown;
		internal static DateTime lastFrame=DateTime.Now;

		static WPFObjects()
		{
			Window.canvas.Background=Brushes.Black;
			Window.canvas.ClipToBounds=true;
			Window.window.Content=Window.canvas;
			Window.window.SizeToContent=SizeToContent.WidthAndHeight;
			Window.canvas.MouseDown+=(sender,e)=>
			{
				var p=e.GetPosition(Window.canvas);
				int button=e.ChangedButton==MouseButton.Left ? 1 : e.ChangedButton==MouseButton.Right ? 2 : 0;
				if (OnMouseDown!=null) OnMouseDown(p.X,p.Y,button);
			};
			Window.window.KeyDown+=(sender,e)=>
			{
				if (OnKeyDown!=null) OnKeyDown(e.Key);
			};
			CompositionTarget.Rendering+=(sender,e)=>
			{
				var now=DateTime.Now;
				if (OnDrawFrame!=null) OnDrawFrame((now-lastFrame).TotalSeconds);
				lastFrame=now;
			};
			Window.window.Show();
		}

		/// <summary>Everything runs on the window's thread, so p just runs</summary>
		public static void Redraw(Action p)
		{
			p();
		}

		public static Color ARGB(byte a, byte r, byte g, byte b)
		{
			return Color.FromArgb(a,r,g,b);
		}
	}

	/// <summary>An object on the window: its body (a picture or a rectangle) with a text over it</summary>
	public class ObjectWPF
	{
		internal static int frontZ;
		internal static int backZ;
		internal Grid element=new Grid();
		internal TextBlock text=new TextBlock();

		internal ObjectWPF(double x, double y, FrameworkElement body)
		{
			element.Width=body.Width;
			element.Height=body.Height;
			element.Children.Add(body);
			text.TextWrapping=TextWrapping.Wrap;
			element.Children.Add(text);
			TextAlignment=Alignment.Center;
			Canvas.SetLeft(element,x);
			Canvas.SetTop(element,y);
			WPFObjects.Window.canvas.Children.Add(element);
		}

		internal static void Align(FrameworkElement e, Alignment a)
		{
			e.HorizontalAlignment=(HorizontalAlignment)((int)a%3);
			e.VerticalAlignment=(VerticalAlignment)((int)a/3);
		}

		/// <summary>The position, also while an animation runs</summary>
		public Point LeftTop
		{
			get { return new Point(Canvas.GetLeft(element),Canvas.GetTop(element)); }
		}

		public Point RightTop
		{
			get { return new Point(Canvas.GetLeft(element)+element.Width,Canvas.GetTop(element)); }
		}

		public Point RightBottom
		{
			get { return new Point(Canvas.GetLeft(element)+element.Width,Canvas.GetTop(element)+element.Height); }
		}

		public string Text
		{
			get { return text.Text; }
			set { text.Text=value; }
		}

		public string FontName
		{
			get { return text.FontFamily.Source; }
			set { text.FontFamily=new FontFamily(value); }
		}

		public Color FontColor
		{
			get { return ((SolidColorBrush)text.Foreground).Color; }
			set { text.Foreground=new SolidColorBrush(value); }
		}

		public double FontSize
		{
			get { return text.FontSize; }
			set { text.FontSize=value; }
		}

		public Alignment TextAlignment
		{
			set { Align(text,value); }
		}

		public bool Visible
		{
			get { return element.Visibility==Visibility.Visible; }
			set { element.Visibility=value ? Visibility.Visible : Visibility.Hidden; }
		}

		public void MoveTo(double x, double y)
		{
			element.BeginAnimation(Canvas.LeftProperty,null);
			element.BeginAnimation(Canvas.TopProperty,null);
			Canvas.SetLeft(element,x);
			Canvas.SetTop(element,y);
		}

		public void AnimMoveTo(double x, double y, double seconds=1)
		{
			var d=new Duration(TimeSpan.FromSeconds(seconds));
			element.BeginAnimation(Canvas.LeftProperty,new DoubleAnimation(x,d));
			element.BeginAnimation(Canvas.TopProperty,new DoubleAnimation(y,d));
		}

		public void ToFront()
		{
			Panel.SetZIndex(element,++frontZ);
		}

		public void ToBack()
		{
			Panel.SetZIndex(element,--backZ);
		}

		/// <summary>The child then moves with this object and is destroyed with it</summary>
		public void AddChild(ObjectWPF child, Alignment a)
		{
			child.Destroy();
			Align(child.element,a);
			element.Children.Insert(1,child.element);
		}

		public void Destroy()
		{
			var parent=element.Parent as Panel;
			if (parent!=null) parent.Children.Remove(element);
		}
	}

	public class PictureWPF : ObjectWPF
	{
		public PictureWPF(double x, double y, string file) : base(x,y,Load(file))
		{
		}

		public PictureWPF(Point p, string file) : this(p.X,p.Y,file)
		{
		}

		/// <summary>The picture at its own pixel size; the path is relative to the working folder</summary>
		internal static Image Load(string file)
		{
			var bitmap=new BitmapImage(new Uri(System.IO.Path.GetFullPath(file)));
			return new Image { Source=bitmap, Width=bitmap.PixelWidth, Height=bitmap.PixelHeight, Stretch=Stretch.Fill };
		}
	}

	public class RectangleWPF : ObjectWPF
	{
		public RectangleWPF(double x, double y, double w, double h, Color c) : base(x,y,new Rectangle { Width=w, Height=h, Fill=new SolidColorBrush(c) })
		{
		}
	}
}

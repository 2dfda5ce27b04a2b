/*
 * Covers the 1296x768 screen with a black backdrop carrying centred text between levels. Show
 * blocks the player and stores a completion callback. With a delay it shows the message and hides
 * it after that many milliseconds. Without one it shows loading text, swaps in the message after 1
 * s and sets CanHide. Hide runs the callback, and every frame LAGD.TransPic is brought to the
 * front.
 */
using GraphWPF;
using PABCSystem;
using WPFObjects;

namespace LAEngine
{
    /// <summary>
    /// Pairs a message with the transition that displays it.
    /// </summary>
    public class TransitionMessage {
        public TransitionPic Transition;
        public string message;
        public void EnsureMessage()
        {
            if (string.IsNullOrEmpty(message)) message = "";
        }

        public TransitionMessage(string _message)
        {
            EnsureMessage();
            message = _message;
        }

        protected internal TransitionMessage()
        {
            EnsureMessage();
        }
    }
    /// <summary>
    /// Holds the draw and timer callbacks for one Show call. Each call creates its own handler, so
    /// each timer stops itself.
    /// </summary>
    public class TransitionMessageHandler
    {
        public TransitionMessage Message;
        public Timers.Timer timer;
        public void Initialize()
        {
        }

        /// <summary>
        /// Runs after the 1 s of loading text. The timer is stopped so the swap happens once, and
        /// from then on CanHide is true.
        /// </summary>
        public void ShowMessageAfterLoading()
        {
            Message.Transition.isCanHide = true;
            Message.Transition.Backdrop.Text = Message.message;
            timer.Stop();
        }

        public void ShowLoadingText()
        {
            Message.Transition.Backdrop.Visible = true;
            Message.Transition.Backdrop.Text = "Загрузка уровня...";
        }

        /// <summary>
        /// Delay path: hides the transition, which also runs its completion callback.
        /// </summary>
        public void HideAfterDelay()
        {
            Message.Transition.Hide();
            timer.Stop();
        }

        public void ShowMessage()
        {
            Message.Transition.Backdrop.Visible = true;
            Message.Transition.Backdrop.Text = Message.message;
        }

        public TransitionMessageHandler()
        {
            Initialize();
        }
    }

	public class TransitionPic : ITransitionPic
	{
		internal RectangleWPF Backdrop;
		internal bool isCanHide;
		internal CompletionCallback proc;

		public CompletionCallback Completion
		{
			get { return proc; }
			set { proc = value; }
		}
		public void Initialize()
		{
		}

		public TransitionPic()
		{
			Initialize();
			WPFObjects.WPFObjects.Redraw(CreateBackdrop);
			WPFObjects.WPFObjects.OnDrawFrame += BringToFrontOnDraw;
		}

		/// <summary>
		/// Uses the SPACE prompt as the message and reorders the arguments for the full overload.
		/// </summary>
		public void Show(CompletionCallback p = null, int delay = -1)
		{
			Show("Для продолжения нажмите SPACE", delay, p);
		}
		/// <summary>
		/// A delay of -1 selects the loading path, where hiding is left to a caller watching
		/// CanHide; any other delay hides automatically.
		/// </summary>
		public void Show(string message, int delay = -1, CompletionCallback p = null)
		{
			TransitionMessage transitionMessage = new TransitionMessage(message);
			transitionMessage.Transition = this;
			TransitionMessageHandler handler = new TransitionMessageHandler();
			handler.Message = transitionMessage;
			// The stored callback runs in Hide, and a later Show replaces it.
			proc = p;
			if (LAGD.Player != null) LAGD.Player.isBlocked = true;
			if (delay != -1)
			{
				WPFObjects.WPFObjects.Redraw(handler.ShowMessage);
				handler.timer = new Timers.Timer(delay, handler.HideAfterDelay);
				handler.timer.Start();
			}
			else
			{
				WPFObjects.WPFObjects.Redraw(handler.ShowLoadingText);
				handler.timer = new Timers.Timer(1000, handler.ShowMessageAfterLoading);
				handler.timer.Start();
			}
		}

		/// <summary>
		/// Runs the callback before hiding, and resets CanHide so the next loading path must wait
		/// again.
		/// </summary>
		public void Hide()
		{
			if(proc != null) proc();
			isCanHide = false;
			Backdrop.Visible = false;
		}

		public void ToFront()
		{
			if (Backdrop != null) Backdrop.ToFront();
		}

		public bool CanHide { get { return isCanHide; } }

		public void CreateBackdrop()
		{
			// 1296x768 equals 27x16 cells of 48 px, the full play grid.
			Backdrop = new RectangleWPF(0, 0, 1296, 768, System.Windows.Media.Colors.Black);
			Backdrop.FontName = "GranaPadano";
			Backdrop.FontColor = System.Windows.Media.Colors.White;
			Backdrop.FontSize = 32;
			Backdrop.TextAlignment = Alignment.Center;
			Backdrop.Visible = false;
		}

		/// <summary>
		/// Called on every frame; it goes through LAGD.TransPic, not this instance, to keep that
		/// transition on top.
		/// </summary>
		public void BringToFrontOnDraw(double a)
		{
			LAGD.TransPic.ToFront();
		}
	}
}

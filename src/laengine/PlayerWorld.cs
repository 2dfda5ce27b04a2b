/*
 * Moves the player over a grid of 27 columns by 16 rows with 48-pixel cells, and shows an "E"
 * prompt when something can be used. MoveOn checks bounds and CantGet and updates the cell
 * position at once. It then animates a hidden marker rectangle, and a 640 ms timer blocks further
 * steps until the marker arrives and MoveEvent fires. A 10 ms timer keeps the sprite and the
 * prompt following the marker. CheckGridUse decides whether the prompt is visible, and UseGrid
 * acts only while it is.
 */
using GraphWPF;
using PABCSystem;
using WPFObjects;

namespace LAEngine
{
    /// <summary>
    /// Cell coordinates on the grid; == and != compare x and y only.
    /// </summary>
    public struct GridPoint {
        public int x;
        public int y;
        public void Initialize()
        {
        }

        public void Validate()
        {
        }

        public static bool operator == (GridPoint a, GridPoint b)
        {
            if (a.x != b.x) return false;
            if (a.y != b.y) return false;
            return true;
        }

        public static bool operator != (GridPoint a, GridPoint b)
        {
            if (a.x != b.x) return true;
            if (a.y != b.y) return true;
            return false;
        }
    }

	public class PlayerWorld : IPlayerWorld
	{
		/// <summary>Позиция X игрока</summary>
		public int GetX
		{
			get { return ReadX(); }
		}
		/// <summary>Позиция Y игрока</summary>
		public int GetY
		{
			get { return ReadY(); }
		}

		/// <summary>
		/// Setting goes through Blocking, so the sprite's visibility always follows the flag.
		/// </summary>
		public bool isBlocked
		{
			get { return blocked; }
			set
			{
				Blocking(value);
			}
		}

		/// <summary>
		/// While set, MoveOn ignores all input.
		/// </summary>
		public bool SetUsing
		{
			set { isUsing = value; }
		}
        public CompletionCallback OnMoveEvent
        {
            get { return MoveEvent; }
            set { MoveEvent = value; }
        }

        /// <summary>
        /// Invisible 4x4 marker. Its animated pixel position is what the sprite and the prompt
        /// follow, while the grid position changes instantly.
        /// </summary>
        internal WPFObjects.RectangleWPF point;
		internal WPFObjects.PictureWPF useRect;

		public GridPoint position = new GridPoint();
		public LSprite sprite;
		public Timers.Timer moveTimer;
		public Timers.Timer updateSprite;
		public string dir;
		public bool isUsing = false;
		public bool blocked = false;

		public CompletionCallback MoveEvent;

		public void ResetDirection() {
			position.Initialize();
			if (string.IsNullOrEmpty(dir)) dir = "";
		}

		/// <summary>
		/// Hides the sprite while blocked; unblocking shows it again facing down.
		/// </summary>
		public void Blocking(bool blocked) 
		{
			this.blocked = blocked;
			sprite.Visible = !blocked;
			if (!blocked) sprite.PlayAnim("rotatedown");
		}

		/// <summary>
		/// The prompt is hidden first. It is then shown for a NextLevelCell under the player, and a
		/// PickableCell underfoot is used at once with no prompt. Otherwise the cell one step in
		/// dir is checked for a MessageCell.
		/// </summary>
		public void CheckGridUse()
		{
			useRect.Visible = false;
			IUseObject o = LAGD.Grid[GetY].NullBasedArray[GetX].GridObject;
			if (o != null)
			{
				if (o is NextLevelCell)
				{
					useRect.Visible = true;
					return;
				}
				else if (o is PickableCell)
				{
					o.Use();
					return;
				}
			}
			// Turns dir into a one-cell offset. An empty or unknown dir leaves (0,0), so the
			// current cell is checked again.
			int x = 0;
			int y = 0;
			if (dir == "left") x = -1;
			else if (dir == "right") x = 1;
			else if (dir == "up") y = -1;
			else if (dir == "down") y = 1;
			// Limits match the 27-by-16 grid (indices 0..26 and 0..15); looking off the edge
			// leaves the prompt hidden.
			if (GetX + x < 0 || GetX + x > 26 || GetY + y < 0 || GetY + y > 15)
			{
				return;
			}
			o = LAGD.Grid[GetY + y].NullBasedArray[GetX + x].GridObject;
			if(o != null)
				if (o is MessageCell) useRect.Visible = true;
		}

		public PlayerWorld(int x, int y)
		{
			ResetDirection();
			position.x = x;
			position.y = y;
			// Cells are 48 pixels, so cell (3,2) starts at pixel (144,96).
			point = new RectangleWPF(x * 48, y * 48, 4, 4, System.Windows.Media.Colors.Black);
			point.Visible = false;

			useRect = new PictureWPF(x * 48 + 12, y * 48, "img\\ui\\rect_small.png");
			useRect.TextAlignment = Alignment.Center;
			useRect.FontColor = System.Windows.Media.Colors.Yellow;
			useRect.FontSize = 18;
			useRect.FontName = "GranaPadano";
			useRect.Text = "E";
			useRect.Visible = false;

			sprite = new LSprite(x, y, "idledown", LAEngine.LoadSprite("player/down2"), 160, false);
			sprite.AddAnim("rotateleft", LAEngine.LoadSprite("player/left4"), 100);
			sprite.AddAnim("rotateright", LAEngine.LoadSprite("player/right4"), 100);
			sprite.AddAnim("rotateup", LAEngine.LoadSprite("player/up2"), 100);
			sprite.AddAnim("rotatedown", LAEngine.LoadSprite("player/down2"), 100);
			sprite.AddAnim("walkleft", LAEngine.LoadSprites("player/left", 4), 160);
			sprite.AddAnim("walkright", LAEngine.LoadSprites("player/right", 4), 160);
			sprite.AddAnim("walkup", LAEngine.LoadSprites("player/up", 4), 160);
			sprite.AddAnim("walkdown", LAEngine.LoadSprites("player/down", 4), 160);
			sprite.PlayAnim("idledown");

			// Every 10 ms the sprite and prompt are moved to follow the marker.
			updateSprite = new Timers.Timer(10, UpdateSpritePosition);
			updateSprite.Start();
		}

		/// <summary>
		/// Teleports the player, then calls MoveEvent, which must be non-null, and refreshes the
		/// prompt for the new cell.
		/// </summary>
		public void SetPos(int x, int y)
		{
			position.x = x;
			position.y = y;
			point.AnimMoveTo(x * 48, y * 48);
			sprite.PlayAnim("idledown");
			MoveEvent();
			CheckGridUse();
		}

		/// <summary>
		/// x and y form a one-cell step. dir is stored even when the step is rejected, so the
		/// facing updates during a move or against a wall.
		/// </summary>
		public void MoveOn(int x, int y, string dir)
		{
			if (isUsing) return;
			this.dir = dir;
			// An enabled moveTimer means the previous step's 640 ms animation is still running.
			if (moveTimer != null && moveTimer.Enabled) return;

			// At the edge or at a CantGet cell the player only turns. For example, at (26,5)
			// moving right gives 27 > 26, so rotateright plays and the position stays.
			if (GetX + x < 0 || GetX + x > 26 || GetY + y < 0 || GetY + y > 15 || LAGD.Grid[GetY + y].NullBasedArray[GetX + x].CantGet)
			{
				sprite.PlayAnim("rotate" + dir);
			}
			else
			{
				sprite.PlayAnim("walk" + dir);
				// Position is committed before the marker finishes moving, so CheckGridUse below
				// already sees the new cell.
				position.x += x;
				position.y += y;
				point.AnimMoveTo(GetX * 48, GetY * 48, 0.64);
				// 640 ms matches the 0.64 duration given to AnimMoveTo; when it elapses,
				// OnMoveTimerElapsed fires MoveEvent.
				moveTimer = new Timers.Timer(640, OnMoveTimerElapsed);
				moveTimer.Start();
			}
			CheckGridUse();
		}

		/// <summary>
		/// Acts only when the prompt is visible. It uses a NextLevelCell underfoot, or otherwise
		/// the object one cell in dir.
		/// </summary>
		public void UseGrid()
		{
			if (useRect.Visible == false) return;
			IUseObject o = LAGD.Grid[GetY].NullBasedArray[GetX].GridObject;
			if (o != null && o is NextLevelCell)
			{
				o.Use();
			}
			else
			{
				int x = 0;
				int y = 0;
				if (dir == "left") x = -1;
				else if (dir == "right") x = 1;
				else if (dir == "up") y = -1;
				else if (dir == "down") y = 1;
				if (GetX + x < 0 || GetX + x > 26 || GetY + y < 0 || GetY + y > 15) return;
				o = LAGD.Grid[GetY + y].NullBasedArray[GetX + x].GridObject;
				if(o != null)
					o.Use();
			}
		}

		public void Destroy()
		{
			if (moveTimer != null) moveTimer.Stop();
			updateSprite.Stop();
			point.Destroy();
			useRect.Destroy();
			sprite.Destroy();
		}

		protected internal PlayerWorld()
		{
			ResetDirection();
		}

		/// <summary>
		/// The sprite is drawn 12 px below the marker's corner. The prompt sits 12 px right and 48
		/// px up, one cell above the player.
		/// </summary>
		protected internal void UpdateSpritePosition()
		{
			System.Windows.Point p = point.LeftTop;
			p.Y += 12;
			sprite.Pos = p;
			useRect.MoveTo(point.LeftTop.X + 12, point.LeftTop.Y - 48);
		}

		protected internal RectangleWPF PointRectangle
		{
			get { return point; }
			set { point = value; }
		}

		protected internal PictureWPF UseRectPicture
		{
			get { return useRect; }
			set { useRect = value; }
		}

		internal int ReadX()
		{
			return position.x;
		}

		internal int ReadY()
		{
			return position.y;
		}
		/// <summary>
		/// Stopping the timer clears Enabled, letting MoveOn accept the next step.
		/// </summary>
		protected internal void OnMoveTimerElapsed()
		{
			moveTimer.Stop();
			MoveEvent();
		}
	}
}

/*
 * Starts the game with the working directory set to the executable's folder, then routes each key
 * press to the dialog or to the player.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace LAEngine
{
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			// Relative image paths such as those LAButton builds then resolve from the
			// executable's folder.
			Environment.CurrentDirectory=AppDomain.CurrentDomain.BaseDirectory;
			Application app=new Application();
			LAEngine.StartGame();
			WPFObjects.WPFObjects.OnKeyDown+=OnKeyDown;
			app.Run();
		}

		/// <summary>SPACE - дальше, стрелки и W A S D - ходьба, E - использовать</summary>
		public static void OnKeyDown(Key k)
		{
			if (k==Key.Space)
			{
				if (LAGD.TransPic.CanHide) LAGD.TransPic.Hide();
				else LAGD.DialogHandler.NextMessage();
			}
			// Space is handled before this check, so dialogs still advance while the player is
			// blocked or absent.
			if (LAGD.Player==null || LAGD.Player.isBlocked) return;
			if (k==Key.Left || k==Key.A) LAGD.Player.MoveOn(-1,0,"left");
			else if (k==Key.Right || k==Key.D) LAGD.Player.MoveOn(1,0,"right");
			else if (k==Key.Up || k==Key.W) LAGD.Player.MoveOn(0,-1,"up");
			else if (k==Key.Down || k==Key.S) LAGD.Player.MoveOn(0,1,"down");
			else if (k==Key.E) LAGD.Player.UseGrid();
		}
	}
}

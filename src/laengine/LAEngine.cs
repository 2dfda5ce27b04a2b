/*
 * Static helpers run a tile-based WPF game: they build menus, load levels from an LDtk JSON file
 * into a shared grid of 16 rows by 27 columns, and tear levels down again. LAGD holds the shared
 * state: the player, the grid, the level and background pictures, the dialog box and the
 * transition picture. StartGame must run first, because LoadLevel calls TransPic.Show and
 * backgroundPic.ToBack, which need those objects to exist. ChangeLevel closes the current level,
 * saves progress to userdata.json, then loads the next level. LoadLevel fills grid cells with
 * walls, messages, exits, enemies and pickups by entity identifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PABCSystem;
using WPFObjects;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using GraphWPF;
using Newtonsoft.Json.Linq;


namespace LAEngine
{
	public class LAEngine
	{
		/// <summary>
		/// The comparisons are strict, so a point exactly on an edge counts as outside. Left and
		/// top come from LeftTop, right from RightTop.X and bottom from RightBottom.Y.
		/// </summary>
		public static bool PtInside(double x, double y, ObjectWPF obj)
		{
			return x>obj.LeftTop.X && x<obj.RightTop.X && y>obj.LeftTop.Y && y<obj.RightBottom.Y;
		}

		/// <summary>
		/// The new picture is created at the old one's LeftTop before the old one is destroyed.
		/// Through ref, the caller's variable ends up pointing at the new picture.
		/// </summary>
		public static void ChangePicture(ref PictureWPF from, string to)
		{
			var last=from;
			from=new PictureWPF(last.LeftTop,to);
			last.Destroy();
		}

		/// <summary>
		/// Changes the object in place and returns it, so a caller can cast the result back, as
		/// DrawConfirmMenu does with PictureWPF.
		/// </summary>
		public static ObjectWPF ApplyFontSettings(ObjectWPF obj)
		{
			obj.FontName="GranaPadano";
			obj.FontColor=WPFObjects.WPFObjects.ARGB(255,255,214,0);
			obj.FontSize=32;
			obj.TextAlignment=Alignment.Center;
			return obj;
		}

		public static void CloseLevel()
		{
			// With no level loaded, LevelPic is null and nothing is torn down.
			if (LAGD.LevelPic==null) return;
			LAGD.LevelPic.Destroy();
			for (int y=0; y<16; y++)
			{
				foreach (levelGridRecord item in LAGD.Grid[y])
				{
					var cell=item.GridObject as BattleCell;
					// BattleCells marked completed are not destroyed; every other placed object
					// is.
					if (item.GridObject!=null && (cell==null || !cell.isCompleted)) item.GridObject.Destroy();
				}
			}
			// A fresh grid replaces the old one, so every cell starts free and empty again.
			LAGD.Grid=new levelGridArr();
		}

		public static void ChangeLevel(string lname)
		{
			// Order matters: close the old level, save the new level name, then load it.
			CloseLevel();
			var loader=new LALoader("data/userdata.json");
			loader.SetValue<string>("$.current_level",lname);
			// HP is saved only when a battle player exists; otherwise the stored value is kept.
			if (BattleProcessor.PlayerBattle!=null) loader.SetValue<int>("$.hp",BattleProcessor.PlayerBattle.GetHP);
			loader.SaveFile();
			LoadLevel(lname);
		}

		public static void DrawMainMenu()
		{
			// The menu object is kept alive by its button handlers, which are bound to its
			// methods.
			MainMenu p=new MainMenu();
			
			p.Buttons=new MainMenuButtons();
			p.loader=new LALoader("data/userdata.json");
			p.Buttons.b_continue=new LAButton(32,694,"rect_menu_wide.png","rect_menu_wide_click.png");
			p.Buttons.b_continue.Text="ПРОДОЛЖИТЬ";
			p.Buttons.b_startNew=new LAButton(345,694,"rect_menu_wide.png","rect_menu_wide_click.png");
			p.Buttons.b_startNew.Text="НОВАЯ ИГРА";
			p.Buttons.b_rules=new LAButton(656,694,"rect_menu_short.png","rect_menu_short_click.png");
			p.Buttons.b_rules.Text="ПРАВИЛА";
			p.Buttons.b_about=new LAButton(864,694,"rect_menu_short.png","rect_menu_short_click.png");
			p.Buttons.b_about.Text="О ПРОЕКТЕ";
			p.Buttons.b_exit=new LAButton(1072,694,"rect_menu_short.png","rect_menu_short_click.png");
			p.Buttons.b_exit.Text="ВЫХОД";
			p.delButtons=p.DestroyButtons;
			p.Buttons.b_continue.OnClick+=p.ContinueGame;
			p.Buttons.b_startNew.OnClick+=p.ConfirmStartNew;
			p.Buttons.b_rules.OnClick+=p.ShowRules;
			p.Buttons.b_about.OnClick+=OpenAbout;
			p.Buttons.b_exit.OnClick+=ExitGame;
		}

		public static void DrawConfirmMenu(string text, ButtonAction confirm, ButtonAction cancel)
		{
			ConfirmMenu p=new ConfirmMenu();
			
			// The data starts with null buttons; they are created and stored just below.
			p.Data=new ConfirmMenuData(null,null,confirm,cancel);
			p.r_body=new PictureWPF(384,280,"img\\ui\\rect_confirm.png");
			p.r_body.Text=text;
			p.r_body=ApplyFontSettings(p.r_body) as PictureWPF;
			p.Data.b_confirm=new LAButton(384,424,"rect_menu_rules_wide.png","rect_menu_rules_wide_click.png");
			p.Data.b_confirm.Text="ОК";
			p.Data.b_cancel=new LAButton(656,424,"rect_menu_rules_wide.png","rect_menu_rules_wide_click.png");
			p.Data.b_cancel.Text="ОТМЕНА";
			p.Data.b_confirm.OnClick+=p.OnConfirm;
			p.Data.b_cancel.OnClick+=p.OnCancel;
		}

		public static string[] LoadSprite(string sname)
		{
			// For example, LoadSprite("hero") gives the single path img/hero.png.
			return new string[] {"img/"+sname+".png"};
		}

		public static string[] LoadSprites(string sname, int count)
		{
			string[] result=new string[count];
			
			for (int i=0; i<count; i++)
			{
				// Numbering starts at 1, so LoadSprites("hero",2) gives img/hero1.png and
				// img/hero2.png; a count of 0 gives an empty array.
				result[i]="img/"+sname+(i + 1)+".png";
			}
			return result;
		}

		public static void LoadLevel(string lname)
		{
			if (LAGD.Player!=null) LAGD.Player.isBlocked=false;
			var loader=new LALoader("data/levels/LALevels.ldtk");
			LAGD.TransPic.Show(UnblockPlayer,-1);
			
			int levelIndex;
			// The search stops at the last index, so an unknown name loads the last level; with 3
			// levels, levelIndex ends at 2.
			var lastLevel=loader.GetValue<JToken>("$.levels").Count() - 1;
			for (levelIndex=0; levelIndex<lastLevel; levelIndex++)
			{
				if (loader.GetValue<string>("$.levels["+levelIndex+"].identifier")==lname) break;
			}
			// Only the first layer instance is read for entities.
			var entityField=loader.GetValue<JToken>("$.levels["+levelIndex+"].layerInstances[0].entityInstances");
			
			// The player is created once and kept across levels; later loads only move it to the
			// SpawnPoint.
			if (LAGD.Player==null) LAGD.Player=new PlayerWorld(1,1);
			int x;
			int y;
			levelGridRecord item;
			for (int i=0; i<entityField.Count(); i++)
			{
				// __grid holds [column, row]; the row picks one of the 16 TileGrids and the column
				// one of its 27 records.
				x=(int)entityField[i]["__grid"][0];
				y=(int)entityField[i]["__grid"][1];
				// item is a copy of the struct, so edits below reach the grid only through the
				// write-back at the end of the loop.
				item=LAGD.Grid[y].NullBasedArray[x];
				
				if (entityField[i]["__identifier"].ToString()=="Wall") item.CantGet=true;
				else if (entityField[i]["__identifier"].ToString()=="SpawnPoint")
				{
					LAGD.Player.SetPos(x,y);
				}
				else if (entityField[i]["__identifier"].ToString()=="MessageObject")
				{
					var values=entityField[i]["fieldInstances"];
					
					// A second field value of "False" blocks the cell; the first field holds the
					// message lines.
					if (values[1]["__value"].ToString()=="False") item.CantGet=true;
					item.GridObject=new MessageCell(values[0]["__value"].ToObject<string[]>());
				}
				else if (entityField[i]["__identifier"].ToString()=="NextLevel")
				{item.GridObject=new NextLevelCell(entityField[i]["fieldInstances"][0]["__value"].ToString());}
				else if (entityField[i]["__identifier"].ToString()=="EnemyPoint")
				{
					// The first field lists the enemies for this cell.
					string[] arr=entityField[i]["fieldInstances"][0]["__value"].ToObject<string[]>();
					
					item.GridObject=new BattleCell(x,y,arr);
				}
				else if (entityField[i]["__identifier"].ToString()=="Armor") item.GridObject=new ArmorPickup(x,y);
				else if (entityField[i]["__identifier"].ToString()=="Potion") item.GridObject=new PotionPickup(x,y);
				// Also runs for unknown identifiers, which write the record back unchanged.
				LAGD.Grid[y].NullBasedArray[x]=item;
			}
			LAGD.LevelPic=new PictureWPF(0,0,"data/levels/LALevels/png/"+lname+".png");
			// The level picture is sent back first, then the background, so the background ends up
			// behind it.
			LAGD.LevelPic.ToBack();
			LAGD.backgroundPic.ToBack();
		}

		public static void UnblockPlayer()
		{
			// Passed to TransPic.Show in LoadLevel and runs when the transition completes.
			LAGD.Player.isBlocked=false;
		}

		public static void DrawRulesMenu()
		{
			NavigationMenu p=new NavigationMenu();
			
			p.b_prev=new LAButton(309,598,"rect_menu_rules_wide.png","rect_menu_rules_wide_click.png");
			p.b_prev.Text="ПРЕДЫДУЩИЙ";
			p.b_back=new LAButton(581,598,"rect_menu_rules_short.png","rect_menu_rules_short_click.png");
			p.b_back.Text="В МЕНЮ";
			p.b_next=new LAButton(731,598,"rect_menu_rules_wide.png","rect_menu_rules_wide_click.png");
			p.b_next.Text="СЛЕДУЮЩИЙ";
			p.b_back.OnClick+=p.ReturnToMainMenu;
		}

		public static void OpenAbout()
		{
			LAGD.TransPic.Show("LITTLE ADVENTURE\nНебольшая ролевая игра: уровни, надписи, предметы и пошаговые бои",3000);
		}

		public static void ExitGame()
		{
			PABCSystem.PABCSystem.Writeln("Игра закрыта!");
			// The message is written before Halt stops the program.
			PABCSystem.PABCSystem.Halt();
		}

		public static void StartGame()
		{
			WPFObjects.WPFObjects.Window.Caption="Little Adventure";
			WPFObjects.WPFObjects.Window.IsFixedSize=true;
			// The window size is fixed at 1296 by 768.
			WPFObjects.WPFObjects.Window.SetSize(1296,768);
			WPFObjects.WPFObjects.Window.CenterOnScreen();
			LAGD.backgroundPic=new PictureWPF(0,0,"img\\MainMenuField1.png");
			// The transition picture and dialog handler are created only once, so restarting
			// reuses them.
			if (LAGD.TransPic==null) LAGD.TransPic=new TransitionPic();
			if (LAGD.DialogHandler==null) LAGD.DialogHandler=new DialogHandler();
			if (LAGD.DialogRect==null) WPFObjects.WPFObjects.Redraw(InitDialogRect);
			DrawMainMenu();
		}

		public static void InitDialogRect()
		{
			// The dialog box sits at y=640 along the bottom of the window and stays hidden until a
			// dialog shows it.
			LAGD.DialogRect=new PictureWPF(0,640,"img\\ui\\rect_game_big.png");
			LAGD.DialogRect.FontSize=24;
			LAGD.DialogRect.FontColor=Colors.Yellow;
			LAGD.DialogRect.Visible=false;
		}
	}
}

namespace PABCSystem
{
	/// <summary>
	/// Declares console-style input and output: single-character peeking and reading, typed reads
	/// through ref parameters, whole-line and lexeme reads, and writes.
	/// </summary>
	public interface IOSystem
	{
		int peek();
		char read_symbol();
		void read(ref int x);
		void read(ref double x);
		void read(ref char x);
		void read(ref string x);
		void read(ref byte x);
		void read(ref sbyte x);
		void read(ref short x);
		void read(ref ushort x);
		void read(ref uint x);
		void read(ref long x);
		void read(ref ulong x);
		void read(ref float x);
		void read(ref bool x);
		void read(ref System.Numerics.BigInteger x);
		void readln();
		string ReadLine();
		string ReadLexem();
		void write(object obj);
		unsafe void write(void* p);
		void writeln();
	}
}

namespace GraphWPF
{
	public enum FontStyle :int{Normal=0,Bold=1,Italic=2,BoldItalic=3}
	/// <summary>
	/// Values run row by row over a 3x3 grid: value = row*3 + column, so Center = 1*3+1 = 4.
	/// </summary>
	public enum Alignment :int{LeftTop=0,CenterTop=1,RightTop=2,LeftCenter=3,Center=4,RightCenter=5,LeftBottom=6,CenterBottom=7,RightBottom=8}
}

namespace LAEngine
{
	public interface IBattleEntity
	{
		void Destroy();
		void Death();
		void Damage(int Dmg);
		void Attack(IBattleEntity E);
		bool ThisLock {get;set;}
		
		string Pname {get;set;}
		PictureWPF Picture {get;set;}
		
		int GetHP {get;}
		int GetMaxHP {get;}
		int GetDamage {get;}
		int GetDelay {get;}
		bool AddAction();
	}
	public interface IPlayerWorld
	{
		void SetPos(int x, int y);
		void MoveOn(int x, int y, string dir);
		void UseGrid();
		void Destroy();
		CompletionCallback OnMoveEvent {get;set;}
		int GetX {get;}
		int GetY {get;}
		bool isBlocked {get;set;}
		bool SetUsing {set;}
	}
	public interface ITransitionPic
	{
		void Show(CompletionCallback p=null, int delay=-1);
		void Show(string message, int delay=-1, CompletionCallback p=null);
		void Hide();
		void ToFront();
		bool CanHide {get;}
	}
	public interface IUseObject
	{
		void Use();
		void Destroy();
	}
	public interface IDialogHandler
	{
		void StartDialog(string[] messages);
		bool NextMessage();
	}
	
	/// <summary>
	/// Callbacks with no arguments used for transitions, button clicks and clearing buttons.
	/// </summary>
	public delegate void CompletionCallback();
	public delegate void ButtonAction();
	public delegate void ClearButtonsAction();
	
	/// <summary>Итог боя: "Win" или "Lose"</summary>
	public class BattleResult
	{
		public string Res;
		
		public BattleResult(string Res)
		{
			this.Res=Res;
		}
	}
	
	/// <summary>
	/// A default record (CantGet false, GridObject null) is a free, empty cell.
	/// </summary>
	public struct levelGridRecord
	{
		public bool CantGet;
		public IUseObject GridObject;
		
		public void Init()
		{
		}
		
		public static bool operator==(levelGridRecord a, levelGridRecord b)
		{
			// GridObject is compared by reference through the interface.
			return a.CantGet==b.CantGet && a.GridObject==b.GridObject;
		}
		
		public static bool operator!=(levelGridRecord a, levelGridRecord b)
		{
			return !(a==b);
		}
	}
	
	public sealed partial class TileGrid
	{
		/// <summary>
		/// One row of the level, 27 records long.
		/// </summary>
		public levelGridRecord[] NullBasedArray;
	}
	
	/// <summary>16 строк уровня</summary>
	public sealed class levelGridArr
	{
		public TileGrid[] NullBasedArray;
		
		public levelGridArr()
		{
			// Always 16 rows; the indexer has no setter, so rows are only replaced through
			// NullBasedArray.
			NullBasedArray=new TileGrid[16];
			for (int i=0; i<16; i++)
			{NullBasedArray[i]=new TileGrid();}
		}
		
		public TileGrid this[int y]
		{
			get { return NullBasedArray[y]; }
		}
	}
	
	/// <summary>Общие данные игры</summary>
	public static class LAGD
	{
		/// <summary>
		/// Shared game state; Grid is replaced by CloseLevel, and TransPic and DialogHandler are
		/// set by StartGame.
		/// </summary>
		public static IPlayerWorld Player;
		public static levelGridArr Grid=new levelGridArr();
		public static PictureWPF LevelPic;
		public static PictureWPF backgroundPic;
		public static PictureWPF DialogRect;
		public static PictureWPF CombatPic;
		public static ITransitionPic TransPic;
		public static IDialogHandler DialogHandler;
	}
	
	public sealed partial class TileGrid : IEnumerable, IEnumerable<levelGridRecord>
	{
		public TileGrid()
		{
			NullBasedArray=new levelGridRecord[27];
			for (int i=0; i<27; i++)
			{NullBasedArray[i].Init();}
		}
		
		public TileGrid Clone()
		{
			var tmp=new TileGrid();
			
			// Records are copied by value, but the copy shares their GridObject references with
			// the original.
			Array.Copy(NullBasedArray,tmp.NullBasedArray,27);
			return tmp;
		}
		
		internal void set_val(int index, levelGridRecord value)
		{
			NullBasedArray[index]=value;
		}
		
		public IEnumerator GetEnumerator()
		{
			// Enumerates all 27 records of the row, as CloseLevel's foreach relies on.
			return ((IEnumerable)NullBasedArray).GetEnumerator();
		}
		
		IEnumerator<levelGridRecord> IEnumerable<levelGridRecord>.GetEnumerator()
		{
			return ((IEnumerable<levelGridRecord>)NullBasedArray).GetEnumerator();
		}
		
		public static bool operator==(TileGrid a, TileGrid b)
		{
			for (int i=0; i<27; i++)
			{
				// Two rows are equal only when all 27 records match under the record's ==
				// operator.
				if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
			}
			return true;
		}
		
		public static bool operator!=(TileGrid a, TileGrid b)
		{
			for (int i=0; i<27; i++)
			{
				if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
			}
			return false;
		}
	}
}

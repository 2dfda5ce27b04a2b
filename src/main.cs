/*
 * Runs a timer-driven, turn-based battle, plus the map cells the player can use. A BattleCell
 * watches player moves, and when the player stands on it, it fills BattleProcessor's static enemy
 * list, makes a player entity if none exists, and calls StartBattle. StartBattle shows an intro
 * and then starts CombatTimer. On each tick that isn't paused, every entity gains action points,
 * and the entities that reach 10 are queued and stepped through by ActionProcessor on
 * ProcessTimer. While the player holds the turn, the queue waits for an attack click. The battle
 * ends when the enemy list empties or the player dies: EndBattle stops both timers, and
 * BattleEndScreen removes the battle UI a second later.
 */
using System;
using System.Collections.Generic;
using WPFObjects;

namespace LAEngine
{
  /// <summary>
  /// Built by EndBattle, which sets Result and DelayTimer; FinishBattle needs both.
  /// </summary>
  public class BattleEndScreen
  {
    public BattleResult Result;
    public Timers.Timer DelayTimer;

    public void InitializeEndScreen()
    {
    }

    /// <summary>
    /// Callback for the win transition; it undoes the isBlocked flag that
    /// BattleCell.CheckPlayerDistance set when the battle began.
    /// </summary>
    public void ReleasePlayer()
    {
      LAGD.Player.isBlocked=false;
    }

    /// <summary>
    /// Callback for the loss transition. Setting PlayerBattle to null matters: CheckPlayerDistance
    /// makes a new BattlePlayer only when PlayerBattle is null, so the next game starts at full hp
    /// and not at the dead player's 0.
    /// </summary>
    public void ResetToMenu()
    {
      LAEngine.CloseLevel();
      LAGD.Player.Destroy();
      LAGD.Player=null;
      BattleProcessor.PlayerBattle=null;
      BattleProcessor.selectedEnemy=null;
      LAGD.backgroundPic.Visible=true;
      LAEngine.DrawMainMenu();
    }

    /// <summary>
    /// Runs from DelayTimer 1000 ms after EndBattle. Only the exact string "Win" picks the victory
    /// path; any other result goes to the menu. It then destroys each button and panel that
    /// StartBattle made, together with the combat background.
    /// </summary>
    public void FinishBattle()
    {
      if(this.Result.Res=="Win")
      {
        LAGD.TransPic.Show("ПОБЕДА",1000,ReleasePlayer);
      }
      else
      {
        LAGD.TransPic.Show("ПОРАЖЕНИЕ",1000,ResetToMenu);
      }
      BattleProcessor.b_attack.Destroy();
      BattleProcessor.b_items.Destroy();
      BattleProcessor.b_run.Destroy();
      BattleProcessor.BattleEnemyPanel.Destroy();
      BattleProcessor.PlayerDamagePanel.Destroy();
      BattleProcessor.PlayerArmorPanel.Destroy();
      BattleProcessor.PlayerHPPanel.Destroy();
      BattleProcessor.TurnRect.Destroy();
      // Killed enemies already removed themselves from ListEnemy in Death, so this loop only
      // reaches enemies still alive, as after a loss.
      foreach(IBattleEntity entity in BattleProcessor.ListEnemy)
      {
        entity.Destroy();
      }
      LAGD.CombatPic.Destroy();
      // Stopping the timer keeps FinishBattle from running again on its next tick.
      this.DelayTimer.Stop();
    }

    public BattleEndScreen()
    {
      this.InitializeEndScreen();
    }
  }

  /// <summary>
  /// Holds the entities that earned an action on one combat tick, in the order CombatTick added
  /// them: enemies in list order, then the player last.
  /// </summary>
  public class ActionQueue
  {
    public List<IBattleEntity> ActionList;

    public void InitializeActionQueue()
    {
    }

    public ActionQueue(List<IBattleEntity> _ActionList)
    {
      this.InitializeActionQueue();
      this.ActionList=_ActionList;
    }

    protected internal ActionQueue()
    {
      this.InitializeActionQueue();
    }
  }

  /// <summary>
  /// A cursor over one ActionQueue; ProcessNextAction is the ProcessTimer callback and moves
  /// CurrentIndex forward one action per tick.
  /// </summary>
  public class ActionProcessor
  {
    public ActionQueue Sequence;
    public Int32 CurrentIndex;

    public void InitializeProcessor()
    {
    }

    /// <summary>
    /// While the player holds the turn, ticks do nothing, so the queue waits until OnAttackClicked
    /// clears the flag. Trace for [Skeleton, Player]: at index 0 the skeleton attacks and the
    /// interval becomes 2000 ms; at index 1 the player's turn begins; after the click, index 2
    /// equals Count, so the timer stops and CombatTick resumes.
    /// </summary>
    public void ProcessNextAction()
    {
      if(BattleProcessor.isPlayerTurn)
      {
        return;
      }
      // Clearing Stoptimer here is what lets CombatTick give out action points again once the
      // whole queue has been used.
      if(this.CurrentIndex==this.Sequence.ActionList.Count)
      {
        BattleProcessor.ProcessTimer.Stop();
        BattleProcessor.Stoptimer=false;
      }
      else
      {
        // The interval is set before the action, so each entity's delay is the pause after its own
        // action: 2000 ms after an enemy attack and 250 ms after the player's entry.
        BattleProcessor.ProcessTimer.Interval=this.Sequence.ActionList[CurrentIndex].GetDelay;
        // The player is found only by the name "Player", which BattlePlayer sets; any entity with
        // that name would be given a player turn.
        if(this.Sequence.ActionList[CurrentIndex].Pname=="Player")
        {
          BattleProcessor.isPlayerTurn=true;
          BattleProcessor.TurnRect.Text="ВАШ ХОД";
          this.CurrentIndex++;
        }
        else
        {
          BattleProcessor.TurnRect.Text="ХОД ПРОТИВНИКА";
          this.Sequence.ActionList[CurrentIndex].Attack(BattleProcessor.PPlayerBattle);
          this.CurrentIndex++;
        }
      }
    }

    public ActionProcessor()
    {
      this.InitializeProcessor();
    }
  }

  /// <summary>
  /// Keeps the state of the current battle in static fields, so only one battle can be active. The
  /// instance has no state, and the properties below only read and write those fields.
  /// </summary>
  public class BattleProcessor
  {
    internal static Timers.Timer CombatTimer;
    internal static Timers.Timer ProcessTimer;
    /// <summary>
    /// True from the moment CombatTick queues actions until ProcessNextAction reaches the end of
    /// the queue or EndBattle runs; while true, CombatTick returns at once.
    /// </summary>
    internal static bool Stoptimer;
    internal static bool isPlayerTurn;
    internal static List<IBattleEntity> ListEnemy;
    internal static IBattleEntity PPlayerBattle;
    internal static IBattleEntity SLEnemy;
    internal static PictureWPF BattleEnemyPanel;
    internal static PictureWPF PlayerDamagePanel;
    internal static PictureWPF PlayerArmorPanel;
    internal static PictureWPF PlayerHPPanel;
    internal static PictureWPF TurnRect;
    internal static LAButton b_attack;
    internal static LAButton b_run;
    internal static LAButton b_items;

    public void InitializeBattleProcessor()
    {
    }

    /// <summary>
    /// Called with "Win" from CombatTick and with "Lose" from BattlePlayer.Death. Stopping both
    /// timers and clearing both flags ensures that no further ticks or turns run. The grid object
    /// at the player's cell (indexed by row Y, then column X) is destroyed, and the end screen is
    /// deferred by 1000 ms.
    /// </summary>
    public static void EndBattle(String Res)
    {
      BattleEndScreen endScreen=new BattleEndScreen();
      endScreen.Result=new BattleResult(Res);
      BattleProcessor.CombatTimer.Stop();
      BattleProcessor.ProcessTimer.Stop();
      BattleProcessor.Stoptimer=false;
      BattleProcessor.PlayerStep=false;
      LAGD.Grid[LAGD.Player.GetY].NullBasedArray[LAGD.Player.GetX].GridObject.Destroy();
      endScreen.DelayTimer=new Timers.Timer(1000,endScreen.FinishBattle);
      endScreen.DelayTimer.Start();
    }

    /// <summary>
    /// A new queue and processor are built for each batch, and ProcessTimer is replaced. The first
    /// step comes after 100 ms, and later gaps come from the entities' delays.
    /// </summary>
    public static void ProcessAttack(List<IBattleEntity> ActionList)
    {
      ActionQueue queue=new ActionQueue(ActionList);
      ActionProcessor processor=new ActionProcessor();
      processor.Sequence=queue;
      processor.CurrentIndex=0;
      BattleProcessor.ProcessTimer=new Timers.Timer(100,processor.ProcessNextAction);
      BattleProcessor.ProcessTimer.Start();
    }

    /// <summary>
    /// Expects ListEnemy and PPlayerBattle to be set already, as CheckPlayerDistance does.
    /// CombatTimer is created at the end of this method, and StartCombatTimer, passed as the intro
    /// callback, starts it.
    /// </summary>
    public static void StartBattle()
    {
      LAGD.TransPic.Show("Начало боя",1000,BattleProcessor.StartCombatTimer);
      BattleProcessor.b_attack=new LAButton(167,692,"rect_button_battle.png","rect_button_battle_click.png");
      BattleProcessor.b_attack.Text="АТАКА";
      BattleProcessor.b_attack.OnClick+=BattleProcessor.OnAttackClicked;
      BattleProcessor.b_items=new LAButton(494,692,"rect_button_battle.png","rect_button_battle_click.png");
      BattleProcessor.b_items.Text="ПРЕДМЕТЫ";
      BattleProcessor.b_run=new LAButton(820,692,"rect_button_battle.png","rect_button_battle_click.png");
      BattleProcessor.b_run.Text="ПОБЕГ";
      BattleProcessor.TurnRect=new PictureWPF(327,572,"img\\ui\\rect_battle_turn.png");
      BattleProcessor.TurnRect=LAEngine.ApplyFontSettings(BattleProcessor.TurnRect) as PictureWPF;
      BattleProcessor.TurnRect.FontSize=28;
      BattleProcessor.BattleEnemyPanel=new PictureWPF(167,616,"img\\ui\\rect_panel_battle.png");
      BattleProcessor.BattleEnemyPanel=LAEngine.ApplyFontSettings(BattleProcessor.BattleEnemyPanel) as PictureWPF;
      // Each name gets a five-character "  |  " separator, and the trailing one is cut off below.
      foreach(IBattleEntity enemy in BattleProcessor.ListEnemy)
      {
        BattleProcessor.BattleEnemyPanel.Text+=enemy.Pname+"  |  ";
      }
      // Copy takes a 1-based start and a length. For enemies A and B, starting from empty text, "A
      // |  B  |  " has length 12, so Copy(…,1,7) gives "A  |  B".
      BattleProcessor.BattleEnemyPanel.Text=PABCSystem.PABCSystem.Copy(BattleProcessor.BattleEnemyPanel.Text,1,BattleProcessor.BattleEnemyPanel.Text.Length-5);
      BattleProcessor.PlayerHPPanel=new PictureWPF(167,572,"img\\ui\\hp_bar.png");
      BattleProcessor.PlayerArmorPanel=new PictureWPF(936,572,"img\\ui\\rect_battle_mini.png");
      BattleProcessor.PlayerDamagePanel=new PictureWPF(1041,572,"img\\ui\\rect_battle_mini.png");
      PictureWPF icon=new PictureWPF(0,0,"img\\ui\\icon_hp.png");
      BattleProcessor.PlayerHPPanel.AddChild(icon,GraphWPF.Alignment.LeftTop);
      // ApplyFontSettings returns the object to use, so the field is reassigned through the "as"
      // cast instead of keeping the original reference.
      BattleProcessor.PlayerHPPanel=LAEngine.ApplyFontSettings(BattleProcessor.PlayerHPPanel) as PictureWPF;
      // Shown as hp/max, e.g. "20/20"; BattlePlayer.Damage rewrites it in the same format.
      BattleProcessor.PlayerHPPanel.Text=BattleProcessor.PPlayerBattle.GetHP+"/"+BattleProcessor.PPlayerBattle.GetMaxHP;
      icon=new PictureWPF(0,0,"img\\ui\\icon_armor.png");
      BattleProcessor.PlayerArmorPanel.AddChild(icon,GraphWPF.Alignment.LeftTop);
      icon=new PictureWPF(0,0,"img\\ui\\icon_damage.png");
      BattleProcessor.PlayerDamagePanel.AddChild(icon,GraphWPF.Alignment.LeftTop);
      BattleProcessor.PlayerDamagePanel=LAEngine.ApplyFontSettings(BattleProcessor.PlayerDamagePanel) as PictureWPF;
      BattleProcessor.PlayerDamagePanel.Text=BattleProcessor.PPlayerBattle.GetDamage.ToString();
      // A tick every 250 ms; agility and the threshold of 10 in AddAction decide on which ticks
      // each entity acts.
      BattleProcessor.CombatTimer=new Timers.Timer(250,BattleProcessor.CombatTick);
    }

    public static PictureWPF PBattleEnemyPanel
    {
      get
      {
        return BattleProcessor.BattleEnemyPanel;
      }
      set
      {
        BattleProcessor.BattleEnemyPanel=value;
      }
    }

    /// <summary>
    /// Another name for isPlayerTurn; ProcessNextAction and OnAttackClicked read and write the same
    /// flag.
    /// </summary>
    public static bool PlayerStep
    {
      get
      {
        return BattleProcessor.isPlayerTurn;
      }
      set
      {
        BattleProcessor.isPlayerTurn=value;
      }
    }

    public static IBattleEntity PlayerBattle
    {
      get
      {
        return BattleProcessor.PPlayerBattle;
      }
      set
      {
        BattleProcessor.PPlayerBattle=value;
      }
    }

    public static List<IBattleEntity> EnemyList
    {
      get
      {
        return BattleProcessor.ListEnemy;
      }
      set
      {
        BattleProcessor.ListEnemy=value;
      }
    }

    public static IBattleEntity selectedEnemy
    {
      get
      {
        return BattleProcessor.SLEnemy;
      }
      set
      {
        BattleProcessor.SLEnemy=value;
      }
    }

    public BattleProcessor()
    {
      this.InitializeBattleProcessor();
    }

    public static Timers.Timer CombatTimerValue
    {
      get
      {
        return BattleProcessor.CombatTimer;
      }
      set
      {
        BattleProcessor.CombatTimer=value;
      }
    }

    public static Timers.Timer ProcessTimerValue
    {
      get
      {
        return BattleProcessor.ProcessTimer;
      }
      set
      {
        BattleProcessor.ProcessTimer=value;
      }
    }

    public static bool StopTimerFlag
    {
      get
      {
        return BattleProcessor.Stoptimer;
      }
      set
      {
        BattleProcessor.Stoptimer=value;
      }
    }

    public static LAButton AttackButton
    {
      get
      {
        return BattleProcessor.b_attack;
      }
      set
      {
        BattleProcessor.b_attack=value;
      }
    }

    public static LAButton ItemsButton
    {
      get
      {
        return BattleProcessor.b_items;
      }
      set
      {
        BattleProcessor.b_items=value;
      }
    }

    public static LAButton RunButton
    {
      get
      {
        return BattleProcessor.b_run;
      }
      set
      {
        BattleProcessor.b_run=value;
      }
    }

    public static PictureWPF TurnRectPanel
    {
      get
      {
        return BattleProcessor.TurnRect;
      }
      set
      {
        BattleProcessor.TurnRect=value;
      }
    }

    public static PictureWPF PlayerHPPanelAccessor
    {
      get
      {
        return BattleProcessor.PlayerHPPanel;
      }
      set
      {
        BattleProcessor.PlayerHPPanel=value;
      }
    }

    public static PictureWPF PlayerArmorPanelAccessor
    {
      get
      {
        return BattleProcessor.PlayerArmorPanel;
      }
      set
      {
        BattleProcessor.PlayerArmorPanel=value;
      }
    }

    public static PictureWPF PlayerDamagePanelAccessor
    {
      get
      {
        return BattleProcessor.PlayerDamagePanel;
      }
      set
      {
        BattleProcessor.PlayerDamagePanel=value;
      }
    }

    public static void StartCombatTimer()
    {
      BattleProcessor.CombatTimer.Start();
    }

    /// <summary>
    /// Acts only on the player's turn with a target chosen. Clearing the turn flag first lets the
    /// waiting ProcessNextAction move on at its next tick. If the hit kills the target, Death
    /// removes it from ListEnemy, and a later CombatTick that finds the list empty declares the
    /// win.
    /// </summary>
    public static void OnAttackClicked()
    {
      if(BattleProcessor.PlayerStep && BattleProcessor.selectedEnemy!=null)
      {
        BattleProcessor.PlayerStep=false;
        BattleProcessor.PlayerBattle.Attack(BattleProcessor.SLEnemy);
        BattleProcessor.selectedEnemy.Picture.Destroy();
        BattleProcessor.selectedEnemy.ThisLock=false;
        BattleProcessor.selectedEnemy=null;
      }
    }

    /// <summary>
    /// Pauses while a queue runs, and checks for a win before giving out points. AddAction is
    /// called once per entity per tick. With player agility 5, the player acts every 2nd tick; a
    /// skeleton with agility 4 goes 4, 8, then 12, which acts and leaves 2.
    /// </summary>
    public static void CombatTick()
    {
      if(BattleProcessor.Stoptimer)
      {
        return;
      }
      if(BattleProcessor.ListEnemy.Count==0)
      {
        BattleProcessor.EndBattle("Win");
        return;
      }
      List<IBattleEntity> actions=new List<IBattleEntity>();
      foreach(IBattleEntity entity in BattleProcessor.ListEnemy)
      {
        if(entity.AddAction())
        {
          actions.Add(entity);
        }
      }
      if(BattleProcessor.PPlayerBattle.AddAction())
      {
        actions.Add(BattleProcessor.PPlayerBattle);
      }
      // Pausing the ticks stops action points from piling up while the queued actions play out.
      if(actions.Count>0)
      {
        BattleProcessor.Stoptimer=true;
        BattleProcessor.ProcessAttack(actions);
      }
    }
  }

  /// <summary>
  /// Shared stats and behaviour for fighters. The constructor subscribes to the global mouse-down
  /// event so that any entity with a sprite can be clicked to pick it as a target; BattlePlayer has
  /// no sprite, so its handler ignores clicks.
  /// </summary>
  public class BattleEntity:IBattleEntity
  {
    internal String name;
    internal Int32 hp;
    internal Int32 max_hp;
    internal Int32 attackDmg;
    internal Int32 agility;
    /// <summary>
    /// Carries agility over between ticks; each time it reaches 10, it pays for one action.
    /// </summary>
    internal Int32 actionPoint;
    internal Int32 delay;
    internal LSprite Sprite;
    /// <summary>
    /// True while this entity is the selected target, so clicking it again does nothing until the
    /// selection moves or the attack lands.
    /// </summary>
    internal bool LockThis;
    internal PictureWPF CirclePic;

    /// <summary>
    /// At construction, name has not been set yet, so it becomes "" here, before a subclass
    /// constructor gives it a real name.
    /// </summary>
    public void InitializeBattleEntity()
    {
      if(String.IsNullOrEmpty(this.name))
      {
        this.name="";
      }
    }

    /// <summary>
    /// Button 1 inside the sprite picks this entity. The previous target's circle is destroyed and
    /// unlocked first, so only one target is marked, through SLEnemy. The circle is drawn 65 px
    /// left of and 15 px below the sprite position.
    /// </summary>
    internal void OnEntityClick(double x,double y,Int32 mousebutton)
    {
      if(this.Sprite!=null && mousebutton==1 && this.Sprite.PtInside(x,y) && !this.ThisLock)
      {
        if(BattleProcessor.SLEnemy!=null)
        {
          BattleProcessor.SLEnemy.Picture.Destroy();
          BattleProcessor.SLEnemy.ThisLock=false;
        }
        this.Picture=new PictureWPF(this.Sprite.Pos.X-65,this.Sprite.Pos.Y+15,"img\\enemy\\circle.png");
        this.ThisLock=true;
        BattleProcessor.SLEnemy=this;
      }
    }

    public BattleEntity()
    {
      this.InitializeBattleEntity();
      WPFObjects.WPFObjects.OnMouseDown+=OnEntityClick;
    }

    /// <summary>
    /// Example with agility 2: 2, 4, 6, 8 give false, then 10 gives true and resets to 0, so this
    /// entity acts every 5th tick. An agility of 10 or more still yields at most one action per
    /// tick.
    /// </summary>
    public bool AddAction()
    {
      this.actionPoint+=this.agility;
      if(this.actionPoint>=10)
      {
        this.actionPoint-=10;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Nulling Sprite makes OnEntityClick ignore later clicks on this entity.
    /// </summary>
    public void Destroy()
    {
      if(this.Sprite!=null)
      {
        this.Sprite.Destroy();
      }
      this.Sprite=null;
      if(this.CirclePic!=null)
      {
        this.CirclePic.Destroy();
      }
    }

    /// <summary>
    /// Removing the entity from the list at once lets CombatTick detect the win while the death
    /// animation still plays. The animation's end callback in each subclass then calls Destroy.
    /// </summary>
    public virtual void Death()
    {
      BattleProcessor.EnemyList.Remove(this);
      WPFObjects.WPFObjects.OnMouseDown-=OnEntityClick;
      this.Sprite.PlayAnim("Death");
    }

    public virtual void Damage(Int32 Dmg)
    {
      this.hp-=Dmg;
      if(this.hp<=0)
      {
        this.Death();
      }
      else
      {
        this.Sprite.PlayAnim("Hit");
      }
    }

    /// <summary>
    /// Skips a missing or already dead target, so a queued attack on a dead enemy neither deals
    /// damage nor plays an animation.
    /// </summary>
    public virtual void Attack(IBattleEntity E)
    {
      if(E==null || E.GetHP<=0)
      {
        return;
      }
      E.Damage(this.attackDmg);
      this.Sprite.PlayAnim("Attack");
    }

    public Int32 GetDelay
    {
      get
      {
        return this.delay;
      }
    }

    public Int32 GetHP
    {
      get
      {
        return this.hp;
      }
    }

    public Int32 GetMaxHP
    {
      get
      {
        return this.max_hp;
      }
    }

    public Int32 GetDamage
    {
      get
      {
        return this.attackDmg;
      }
    }

    public String Pname
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name=value;
      }
    }

    public bool ThisLock
    {
      get
      {
        return this.LockThis;
      }
      set
      {
        this.LockThis=value;
      }
    }

    public PictureWPF Picture
    {
      get
      {
        return this.CirclePic;
      }
      set
      {
        this.CirclePic=value;
      }
    }
  }

    /// <summary>
    /// Quick, weak enemy: agility 4 (acts on average every 2.5 ticks), 10 hp, 2 damage. The end
    /// callbacks of Hit and Attack return it to Idle, and the Death callback destroys it.
    /// </summary>
    public class SkeletonEnemy:BattleEntity
    {
        public void InitializeSkeleton()
        {
        }

        public SkeletonEnemy(Int32 X,Int32 Y)
        {
            this.InitializeSkeleton();
            this.attackDmg=2;
            this.agility=4;
            this.hp=10;
            this.name="СКЕЛЕТОН";
            this.delay=2000;
            this.Sprite=new LSprite(X,Y,"Idle",LAEngine.LoadSprites("enemy\\Skeleton_Seeker\\idle",6));
            this.Sprite.AddAnim("Hit",LAEngine.LoadSprites("enemy\\Skeleton_Seeker\\hit",4),160,false,this.OnSkeletonHitFinished);
            this.Sprite.AddAnim("Attack",LAEngine.LoadSprites("enemy\\Skeleton_Seeker\\attack",10),160,false,this.OnSkeletonAttackFinished);
            this.Sprite.AddAnim("Death",LAEngine.LoadSprites("enemy\\Skeleton_Seeker\\death",5),160,false,this.OnSkeletonDeathFinished);
            this.Sprite.PlayAnim("Idle");
        }

        /// <summary>
        /// Leaves every stat at 0 and Sprite null; with agility 0, AddAction never returns true.
        /// </summary>
        protected internal SkeletonEnemy()
        {
            this.InitializeSkeleton();
        }

        protected internal void OnSkeletonHitFinished()
        {
            this.Sprite.PlayAnim("Idle");
        }

        protected internal void OnSkeletonAttackFinished()
        {
            this.Sprite.PlayAnim("Idle");
        }

        protected internal void OnSkeletonDeathFinished()
        {
            this.Destroy();
        }
    }

    /// <summary>
    /// Slower, tougher enemy: agility 2 means it acts every 5th tick, with 15 hp and 4 damage. Its
    /// callbacks work like the skeleton's.
    /// </summary>
    public class TreeEnemy:BattleEntity
    {
        public void InitializeTree()
        {
        }

        public TreeEnemy(Int32 X,Int32 Y)
        {
            this.InitializeTree();
            this.attackDmg=4;
            this.agility=2;
            this.hp=15;
            this.name="ДРЕВО";
            this.delay=2000;
            this.Sprite=new LSprite(X,Y,"Idle",LAEngine.LoadSprites("enemy\\Sprout\\idle",4));
            this.Sprite.AddAnim("Hit",LAEngine.LoadSprites("enemy\\Sprout\\hit",5),160,false,this.OnTreeHitFinished);
            this.Sprite.AddAnim("Attack",LAEngine.LoadSprites("enemy\\Sprout\\attack",6),160,false,this.OnTreeAttackFinished);
            this.Sprite.AddAnim("Death",LAEngine.LoadSprites("enemy\\Sprout\\death",8),160,false,this.OnTreeDeathFinished);
            this.Sprite.PlayAnim("Idle");
        }

        protected internal TreeEnemy()
        {
            this.InitializeTree();
        }

        protected internal void OnTreeHitFinished()
        {
            this.Sprite.PlayAnim("Idle");
        }

        protected internal void OnTreeAttackFinished()
        {
            this.Sprite.PlayAnim("Idle");
        }

        protected internal void OnTreeDeathFinished()
        {
            this.Destroy();
        }
    }

    /// <summary>
    /// Boss: agility 1 means one action every 10 ticks, with 30 hp and 10 damage.
    /// </summary>
    public class GolemEnemy:BattleEntity
    {
        public void InitializeGolem()
        {
        }

        public GolemEnemy(Int32 X,Int32 Y)
        {
            this.InitializeGolem();
            this.attackDmg=10;
            this.agility=1;
            this.hp=30;
            this.name="ГОЛЕМ <БОСС>";
            this.delay=2000;
            this.Sprite=new LSprite(X,Y,"Idle",LAEngine.LoadSprites("enemy\\Golem\\idle",6));
            this.Sprite.AddAnim("Hit",LAEngine.LoadSprites("enemy\\Golem\\hit",4),160,false,this.OnGolemHitFinished);
            this.Sprite.AddAnim("Attack",LAEngine.LoadSprites("enemy\\Golem\\attack",8),160,false,this.OnGolemAttackFinished);
            this.Sprite.AddAnim("Death",LAEngine.LoadSprites("enemy\\Golem\\death",10),160,false,this.OnGolemDeathFinished);
            this.Sprite.PlayAnim("Idle");
        }

        protected internal GolemEnemy()
        {
            this.InitializeGolem();
        }

        protected internal void OnGolemHitFinished()
        {
            this.Sprite.PlayAnim("Idle");
        }

        protected internal void OnGolemAttackFinished()
        {
            this.Sprite.PlayAnim("Idle");
        }

        protected internal void OnGolemDeathFinished()
        {
            this.Destroy();
        }
    }

    /// <summary>
    /// The player's fighter has no sprite. The name "Player" is what ActionProcessor uses to give
    /// it a turn instead of an attack, and its 250 ms delay is the pause after its turn ends.
    /// </summary>
    public class BattlePlayer:BattleEntity
    {
        public void InitializePlayer()
        {
        }

        public BattlePlayer()
        {
            this.InitializePlayer();
            LALoader MLoad=new LALoader("data/userdata.json");
            this.hp=20;
            this.max_hp=this.hp;
            this.attackDmg=8;
            this.agility=5;
            this.name="Player";
            this.delay=250;
        }

        /// <summary>
        /// Needs no sprite, unlike the base Attack, and does not check the target's hp;
        /// OnAttackClicked only passes a selected enemy.
        /// </summary>
        public override void Attack(IBattleEntity E)
        {
            if(E==null)
            {
                return;
            }
            E.Damage(this.attackDmg);
        }

        /// <summary>
        /// Does not remove the player from any list; it ends the battle as a loss.
        /// </summary>
        public override void Death()
        {
            PABCSystem.PABCSystem.Writeln("Игрок проиграл");
            BattleProcessor.EndBattle("Lose");
        }

        /// <summary>
        /// hp is set to 0 after Death so the panel never shows a negative value: hp 2 hit for 4
        /// gives -2, then Death, then "0/20".
        /// </summary>
        public override void Damage(Int32 Dmg)
        {
            this.hp-=Dmg;
            if(this.hp<=0)
            {
                this.Death();
                this.hp=0;
            }
            BattleProcessor.PlayerHPPanel.Text=this.hp+"/"+this.max_hp;
        }
    }

    /// <summary>
    /// Prints dialog text one character per timer tick. messageNum is the index of the current
    /// message, and messageCount is the 1-based position of the next character.
    /// </summary>
    public class DialogHandler:IDialogHandler
    {
        internal String[] messages;
        internal Int32 messageNum;
        internal Int32 messageCount;
        internal Timers.Timer messageTimer;
        internal bool isDialogue;

        public void InitializeDialog()
        {
        }

        internal void EndDialogue()
        {
            LAGD.Player.SetUsing=false;
            LAGD.DialogRect.Visible=false;
            messageTimer.Stop();
            isDialogue=false;
        }

        public DialogHandler()
        {
            this.InitializeDialog();
            // 16 ms per character; the timer is created once and reused for every message.
            messageTimer=new Timers.Timer(16,AppendNextCharacter);
        }

        /// <summary>
        /// messageNum starts at -1 so that the NextMessage call below moves to message 0 and starts
        /// typing it.
        /// </summary>
        public void StartDialog(String[] messages)
        {
            messageNum=-1;
            messageCount=1;
            this.messages=messages;
            LAGD.DialogRect.Visible=true;
            LAGD.Player.SetUsing=true;
            isDialogue=true;
            NextMessage();
        }

        /// <summary>
        /// Works in two steps: a call while typing shows the whole message at once, and the next
        /// call moves on. Past the last message it closes the dialog. Returns false when no dialog
        /// is open. With two messages it takes four calls to close if each is interrupted.
        /// </summary>
        public bool NextMessage()
        {
            if(!isDialogue)
            {
                return false;
            }
            if(messageTimer.Enabled)
            {
                messageTimer.Stop();
                LAGD.DialogRect.Text=messages[messageNum];
            }
            else
            {
                messageNum+=1;
                if(messageNum==messages.Length)
                {
                    EndDialogue();
                }
                else
                {
                    messageCount=1;
                    LAGD.DialogRect.Text="";
                    messageTimer.Start();
                }
            }
            return true;
        }

        public Timers.Timer MessageTimerAccessor
        {
            get
            {
                return messageTimer;
            }
            set
            {
                messageTimer=value;
            }
        }

        /// <summary>
        /// Appends the character at messageCount-1 and stops the timer after the last one. For
        /// "Hi": tick 1 adds 'H', and tick 2 adds 'i' and stops.
        /// </summary>
        public void AppendNextCharacter()
        {
            LAGD.DialogRect.Text+=Char.ToString(messages[messageNum][messageCount - 1]);
            if(messageCount==messages[messageNum].Length)
            {
                messageTimer.Stop();
            }
            messageCount+=1;
        }
    }

    /// <summary>
    /// Base for usable map cells; Use and Destroy do nothing unless overridden.
    /// </summary>
    public class UseObject:IUseObject
    {
        public void InitializeUseObject()
        {
        }

        public virtual void Use()
        {
        }

        public virtual void Destroy()
        {
        }

        public UseObject()
        {
            this.InitializeUseObject();
        }
    }

    /// <summary>
    /// Shows its fixed messages when used, provided a dialog handler exists.
    /// </summary>
    public class MessageCell:UseObject
    {
        internal String[] messages;

        public void InitializeMessage()
        {
        }

        public MessageCell(String[] messages)
        {
            this.InitializeMessage();
            this.messages=messages;
        }

        public override void Use()
        {
            if(LAGD.DialogHandler!=null)
            {
                LAGD.DialogHandler.StartDialog(messages);
            }
        }

        protected internal MessageCell()
        {
            this.InitializeMessage();
        }
    }

    /// <summary>
    /// A battle trigger on the map. battleCellCount counts cells made but not yet destroyed, and
    /// NextLevelCell reads it.
    /// </summary>
    public class BattleCell:UseObject
    {
        internal String[] EnemyOnPoint;
        internal LSprite ePointAnim;
        internal Int32 x;
        internal Int32 y;
        internal bool isCompleted;
        public static Int32 battleCellCount;

        public void InitializeCell()
        {
        }

        /// <summary>
        /// Runs on each player move. Distance is Euclidean and rounded: an offset of (1,1) gives
        /// 1.41, which rounds to 1 and shows the fire; (1,2) gives 2.24, which rounds to 2 and
        /// hides it.
        /// </summary>
        internal void CheckPlayerDistance()
        {
          if(this.ePointAnim==null || isCompleted)
          {
            return;
          }
          var distance=PABCSystem.PABCSystem.Round(PABCSystem.PABCSystem.Sqrt(Math.Pow(this.x-LAGD.Player.GetX,2)+Math.Pow(this.y-LAGD.Player.GetY,2)));
          if(distance<2)
          {
            ePointAnim.Visible=true;
          }
          else
          {
            ePointAnim.Visible=false;
          }
          // Standing exactly on the cell starts the battle: movement is blocked, the combat field
          // is shown, and a fresh enemy list is filled.
          if(LAGD.Player.GetX==this.x && LAGD.Player.GetY==this.y)
          {
            ePointAnim.Visible=false;
            LAGD.Player.isBlocked=true;
            LAGD.CombatPic=new PictureWPF(0,0,"data\\levels\\LALevels\\png\\CombatField.png");
            BattleProcessor.EnemyList=new List<IBattleEntity>();
            for(Int32 i=0;i<EnemyOnPoint.Length;i++)
            {
              // Index 0 to 4 picks one of five fixed slots; entries past the fifth get no enemy.
              switch(i+1)
              {
                case 1:
                  this.CreateEnemy(i,13,5);
                  break;
                case 2:
                  this.CreateEnemy(i,16,3);
                  break;
                case 3:
                  this.CreateEnemy(i,10,3);
                  break;
                case 4:
                  this.CreateEnemy(i,7,5);
                  break;
                case 5:
                  this.CreateEnemy(i,19,5);
                  break;
              }
            }
            // The player entity is kept across battles, so hp carries over; only ResetToMenu
            // clears it.
            if(BattleProcessor.PlayerBattle==null)
            {
              BattleProcessor.PlayerBattle=new BattlePlayer();
            }
            BattleProcessor.StartBattle();
          }
        }

        /// <summary>
        /// Maps the type name at Index to an enemy class placed at X, Y and adds it to the shared
        /// enemy list.
        /// </summary>
        internal void CreateEnemy(Int32 Index,Int32 X,Int32 Y)
        {
            BattleEntity Enemy=null;
            if(this.EnemyOnPoint[Index]=="Skeleton")
            {
                Enemy=new SkeletonEnemy(X,Y);
            }
            else if(this.EnemyOnPoint[Index]=="TreeEnemy")
            {
                Enemy=new TreeEnemy(X,Y);
            }
            else if(this.EnemyOnPoint[Index]=="Golem")
            {
                Enemy=new GolemEnemy(X,Y);
            }
            BattleProcessor.EnemyList.Add(Enemy);
        }

        /// <summary>
        /// The fire sprite's pixel position is grid x*48 and y*48+16, so cell (3,2) draws at
        /// (144,112). It stays hidden until the player is near.
        /// </summary>
        public BattleCell(Int32 x,Int32 y,String[] EnemyOnPoint)
        {
            this.InitializeCell();
            BattleCell.battleCellCount+=1;
            this.EnemyOnPoint=EnemyOnPoint;
            this.x=x;
            this.y=y;
            this.ePointAnim=new LSprite(x,y,"idle",LAEngine.LoadSprites("blue_fire",8));
            System.Windows.Point position=new System.Windows.Point();
            position.X=this.x * 48;
            position.Y=this.y * 48 + 16;
            this.ePointAnim.Pos=position;
            this.ePointAnim.Visible=false;
            this.ePointAnim.PlayAnim("idle");
            LAGD.Player.OnMoveEvent+=OnPlayerMoved;
        }

        /// <summary>
        /// Lowers the count so NextLevelCell can allow leaving. Setting isCompleted makes
        /// CheckPlayerDistance return early from then on.
        /// </summary>
        public override void Destroy()
        {
            BattleCell.battleCellCount-=1;
            this.isCompleted=true;
            this.ePointAnim.Destroy();
            this.ePointAnim=null;
            LAGD.Player.OnMoveEvent-=OnPlayerMovedCleanup;
        }

        protected internal BattleCell()
        {
            this.InitializeCell();
        }

        protected internal LSprite PointAnimAccessor
        {
            get
            {
                return this.ePointAnim;
            }
            set
            {
                this.ePointAnim=value;
            }
        }

        protected internal void OnPlayerMoved()
        {
            this.CheckPlayerDistance();
        }

        protected internal bool IsCompletedAccessor
        {
            get
            {
                return this.isCompleted;
            }
            set
            {
                this.isCompleted=value;
            }
        }

        protected internal void OnPlayerMovedCleanup()
        {
            this.CheckPlayerDistance();
        }
    }

    /// <summary>
    /// Moves to levelName only when no battle cell is left; otherwise it shows a message.
    /// </summary>
    public class NextLevelCell:UseObject
    {
        internal String levelName;

        public void InitializeNextLevel()
        {
            if(String.IsNullOrEmpty(this.levelName))
            {
                this.levelName="";
            }
        }

        public NextLevelCell(String levelName)
        {
            this.InitializeNextLevel();
            this.levelName=levelName;
        }

        public override void Use()
        {
          if(BattleCell.battleCellCount>0)
          {
            LAGD.DialogHandler.StartDialog(new String[] {"За моей спиной остались противники, я не могу быть небрежным!"});
          }
          else
          {
            LAEngine.ChangeLevel(this.levelName);
          }
        }

        protected internal NextLevelCell()
        {
            this.InitializeNextLevel();
        }
    }

    /// <summary>
    /// An item drawn at grid x*48 and y*48 that can be picked up once.
    /// </summary>
    public class PickableCell:UseObject
    {
        internal PictureWPF sprite;
        internal bool isPickup;

        public void InitializePickable()
        {
        }

        /// <summary>
        /// The flag stops a second Use, and nulling sprite makes Destroy skip a sprite that is
        /// already gone.
        /// </summary>
        internal virtual void Pickup()
        {
            this.isPickup=true;
            this.sprite.Destroy();
            this.sprite=null;
        }

        public PickableCell(Int32 x,Int32 y,String path)
        {
            this.InitializePickable();
            this.sprite=new PictureWPF(x * 48,y * 48,path);
        }

        public override void Use()
        {
            if(!this.isPickup)
            {
                this.Pickup();
            }
        }

        public override void Destroy()
        {
            if(this.sprite!=null)
            {
                this.sprite.Destroy();
            }
            PABCSystem.PABCSystem.Writeln("Поднимаемый объект уничтожен!");
        }

        protected internal PickableCell()
        {
            this.InitializePickable();
        }
    }
}

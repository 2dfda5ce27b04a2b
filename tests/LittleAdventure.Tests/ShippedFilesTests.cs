/*
 * Checks that the files the game loads are present in the working folder: each sprite frame path
 * the engine builds for the player, the fire effect and the enemy animations, and, for every level
 * in the LDtk project, its picture, entity order and exit targets, plus the combat field picture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LAEngine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LittleAdventure.Tests
{
	public class ShippedFilesTests
	{
		static void AssertShipped(IEnumerable<string> files)
		{
			// Backslashes become slashes so the enemy paths, built with backslashes, resolve where
			// only slash separates folders.
			foreach (var f in files) Assert.True(File.Exists(f.Replace('\\','/')),f+" is missing");
		}

		[Fact]
		public void SpriteFramesExist()
		{
			// as PlayerWorld, BattleCell and the enemy classes ask for them
			foreach (var d in new[] { "left", "right", "up", "down" })
			{AssertShipped(LAEngine.LAEngine.LoadSprites("player/"+d,4));}
			AssertShipped(LAEngine.LAEngine.LoadSprite("player/down2"));
			AssertShipped(LAEngine.LAEngine.LoadSprites("blue_fire",8));
			// Frame counts follow the order idle, hit, attack, death: Sprout's attack, for one,
			// has 6 frames.
			var enemies=new Dictionary<string,int[]> { { "Skeleton_Seeker", new[] { 6, 4, 10, 5 } }, { "Sprout", new[] { 4, 5, 6, 8 } }, { "Golem", new[] { 6, 4, 8, 10 } } };
			foreach (var e in enemies)
			{
				var anims=new[] { "idle", "hit", "attack", "death" };
				for (int i=0; i<4; i++) AssertShipped(LAEngine.LAEngine.LoadSprites("enemy\\"+e.Key+"\\"+anims[i],e.Value[i]));
			}
		}

		[Fact]
		public void EveryLevelLoadsAsLoadLevelReadsIt()
		{
			var loader=new LALoader("data/levels/LALevels.ldtk");
			var names=loader.GetValue<JToken>("$.levels").Select(l => l["identifier"].ToString()).ToList();
			Assert.Contains("Level_0",names);
			foreach (var name in names)
			{
				Assert.True(File.Exists("data/levels/LALevels/png/"+name+".png"),name);
				var ids=loader.GetValue<JToken>("$.levels["+names.IndexOf(name)+"].layerInstances[0].entityInstances").ToList();
				// a BattleCell subscribes to the player's OnMoveEvent, which SetPos calls
				int spawn=ids.FindIndex(t => t["__identifier"].ToString()=="SpawnPoint");
				// EnemyPoint must exist and precede SpawnPoint; a missing SpawnPoint gives -1, an
				// empty range and a failure.
				Assert.InRange(ids.FindIndex(t => t["__identifier"].ToString()=="EnemyPoint"),0,spawn-1);
				foreach (var t in ids.Where(t => t["__identifier"].ToString()=="NextLevel"))
				{Assert.Contains(t["fieldInstances"][0]["__value"].ToString(),names);}
			}
			Assert.True(File.Exists("data/levels/LALevels/png/CombatField.png"));
		}
	}
}

using System.IO;
using LAEngine;
using Xunit;

namespace LittleAdventure.Tests
{
	public class LALoaderTests
	{
		[Fact]
		public void SavedProgressReadsBackAndKeepsOtherValues()
		{
			var file=Path.GetTempFileName();
			// A temporary copy is saved to, so the shipped userdata.json stays unchanged.
			File.Copy("data/userdata.json",file,true);

			// as LAEngine.ChangeLevel saves it, without a battle player yet
			var loader=new LALoader(file);
			loader.SetValue<string>("$.current_level","Level_1");
			loader.SaveFile();
			// Saving one value must keep the others; hp still reads 20 from the copied file.
			Assert.Equal(20,new LALoader(file).GetValue<int>("$.hp"));

			// and with one
			loader.SetValue<int>("$.hp",12);
			loader.SaveFile();

			// as MainMenu.ContinueGame reads it
			var next=new LALoader(file);
			Assert.Equal("Level_1",next.GetValue<string>("$.current_level"));
			Assert.Equal(12,next.GetValue<int>("$.hp"));
			File.Delete(file);
		}
	}
}

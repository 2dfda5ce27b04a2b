// Stand-in for PascalABC.NET's PABCSystem unit (no registry serves it): the system routines the game calls.
using System;

namespace PABCSystem
{
	public static class PABCSystem
	{
		public static void Writeln(params object[] args)
		{
			Console.WriteLine(string.Concat(args));
		}

		public static void Halt()
		{
			Environment.Exit(0);
		}

		/// <summary>count characters of s from the 1-based index</summary>
		public static string Copy(string s, int index, int count)
		{
			if (index<1) index=1;
			if (count<=0 || index>s.Length) return "";
			return s.Substring(index-1,Math.Min(count,s.Length-index+1));
		}

		public static int Round(double x)
		{
			return (int)Math.Round(x,MidpointRounding.AwayFromZero);
		}

		public static double Sqrt(double x)
		{
			return Math.Sqrt(x);
		}
	}
}

using System;
using UnityEngine;

// The start: does the engine's part (frame loop) for the game's code.
public static class Program
{
	public static int Main(string[] args)
	{
		for (int i = 0; i < 10; i++)
		{
			FrameLoop.Step();
		}
		Console.WriteLine("ran " + FrameLoop.FrameCount + " frames");
		return 0;
	}
}

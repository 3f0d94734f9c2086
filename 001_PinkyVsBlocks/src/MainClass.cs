/*
 * Creates the game, runs it, and disposes it once Run returns.
 */
namespace PinkyVsBlocks
{
	static class MainClass
	{
		static void Main (string[] args)
		{
			using (PinkyvsBlocks game = new PinkyvsBlocks())
			{
				game.Run ();
			}
		}
	}
}

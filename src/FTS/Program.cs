using System;

namespace FTS;

/// <summary>
/// Main entry point for the game.
/// </summary>
public static class Program
{
    [STAThread]
    private static void Main()
    {
        // The game is disposed when Run returns.
        using (var game = new FTS())
        {
            game.Run();
        }
    }
}

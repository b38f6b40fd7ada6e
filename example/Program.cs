using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part for the first scene: loads Title, then reads the player's keys from standard
/// input, one a line (up, down, jump, attack, pause, or a number of frames to wait), runs the
/// frames and prints what the stand-in reports. Ends when the game quits or the input ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.Echo = true;
        Engine.RegisterScene("Title", TitleScene.Build);
        SceneManager.LoadScene("Title");
        Engine.Frame();

        string line;
        while (!Engine.Quit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim().ToLowerInvariant();
            if (int.TryParse(line, out int frames))
            {
                for (int i = 0; i < frames && !Engine.Quit; i++)
                {
                    Engine.Frame();
                }
            }
            else if (line == "up" || line == "down")
            {
                Input.SetAxis("Vertical", line == "up" ? 1 : -1);
                Engine.Frame();
                Input.SetAxis("Vertical", 0);
                Engine.Frame();
            }
            else if (line == "jump" || line == "attack" || line == "pause")
            {
                string button = char.ToUpperInvariant(line[0]) + line.Substring(1);
                Input.SetButton(button, true);
                Engine.Frame();
                Input.SetButton(button, false);
                Engine.Frame();
            }
            else if (line.Length > 0)
            {
                Console.WriteLine("keys: up, down, jump, attack, pause, or a number of frames");
            }
        }
    }
}

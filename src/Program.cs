using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: builds the scenes and prefabs, loads the menu and plays typed mouse commands
/// through the Unity stand-in's player (see README).
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Scene00");
        Engine.Run(Console.In, Console.Out);
    }
}

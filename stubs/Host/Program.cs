// The start, standing in for the game and its mod loader: sets up the game folder and the mod
// menu, loads every built plug-in as BepInEx does, then runs the engine's frame loop through the
// scenes named on the command line, a few seconds each.
using System;
using BepInEx.Bootstrap;
using UnityEngine;
using UnityEngine.SceneManagement;

var root = AppContext.BaseDirectory;
Chainloader.Start(root, Chainloader.PluginAssemblies(root));
Engine.Run(1f);
foreach (var scene in args)
{
    Debug.Log($"Loading scene {scene}");
    SceneManager.LoadScene(scene);
    Engine.Run(3f);
}

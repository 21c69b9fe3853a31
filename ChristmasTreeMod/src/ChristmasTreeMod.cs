/*
 * Puts a tree sprite into the Belltown scene each time that scene loads. Awake subscribes to scene
 * loads, and the handler starts a coroutine that waits briefly, reads a PNG from the plugin
 * folder, and turns it into a texture and then a sprite. It then places a new GameObject at fixed
 * coordinates and logs any failure instead of throwing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections;
using BepInEx;

[BepInPlugin("com.silksong.christmastree", "Christmas Tree Mod", "1.0.0")]
public class ChristmasTreeMod : BaseUnityPlugin
{
    void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        Logger.LogInfo("ChristmasTreeMod initialized. Waiting for Belltown...");
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name.Equals("Belltown"))
        {
            // Each Belltown load starts a new coroutine, so every visit creates another tree
            // object.
            StartCoroutine(SpawnTree());
        }
    }

    IEnumerator SpawnTree()
    {
        // WaitForSeconds counts scaled game time, so the delay changes with Time.timeScale.
        yield return new WaitForSeconds(0.2f);

        try
        {
            string pluginFolder = Path.Combine(Paths.PluginPath, "ChristmasTreeMod");
            string imagePath = Path.Combine(pluginFolder, "ChristmasTree.png");
            
            byte[] imageData = File.ReadAllBytes(imagePath);
            // LoadImage resizes the texture to the PNG's own dimensions, replacing the 2x2 size.
            Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            tex.LoadImage(imageData);
            
            // At 100 pixels per unit with a centre pivot, a 300-pixel-tall image is 3 world units
            // tall, centred on its position.
            Sprite sprite = Sprite.Create(
                tex,
                new Rect(0, 0, tex.width, tex.height),
                new Vector2(0.5f, 0.5f),
                100f
            );
            
            GameObject treeObj = new GameObject("ChristmasTree");
            SpriteRenderer renderer = treeObj.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.sortingOrder = 0;
            
            // Using explicit Vector3 values (position: 68.91, 11.8075, 1.527)
            treeObj.transform.position = new Vector3(68.91f, 11.8075f, 1.527f);
            treeObj.transform.localPosition = new Vector3(68.91f, 11.8075f, 1.527f);
            treeObj.transform.localScale = Vector3.one;
            
            Logger.LogInfo("Christmas tree spawned in Belltown.");
        }
        catch (System.Exception e)
        {
            // A missing or unreadable PNG also lands here.
            Logger.LogError($"Failed to spawn tree in Belltown: {e}");
        }
    }
}

/*
 * Attached to the hero, it advances a spawn timer each frame, asks the state observer whether an
 * afterimage is wanted, and at most once per configured interval activates one from a pool of
 * reusable objects. Pool objects survive scene loads and return to use once they deactivate after
 * fading; the pool grows only when none is free and is destroyed with this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AfterimageMod;

public class AfterimageController : MonoBehaviour
{
    private readonly StateObserver _stateObserver = new();

    private readonly List<GameObject> _objectPool = [];

    private HeroController _heroController;

    private tk2dSprite _playerSprite;

    private float _timer;

    private void Start()
    {
        _heroController = GetComponent<HeroController>();
        _playerSprite = GetComponent<tk2dSprite>();
        _stateObserver.Init(_heroController);
    }

    private void Update()
    {
        if (_playerSprite == null)
            return;

        try
        {
            _timer += Time.deltaTime;
            _stateObserver.Update();

            // The timer keeps counting while no spawn is wanted, so the first spawn after a pause
            // happens at once.
            if (_stateObserver.ShouldSpawnAfterimage && _timer >= Plugin.GlobalConfig.Interval.Value)
            {
                SpawnAfterimage();
                _timer = 0;
            }
        }
        catch (Exception e)
        {
            Plugin.GlobalLogger.LogError(e.ToString());
        }
    }

    private void SpawnAfterimage()
    {
        var objBehindPlayer = _objectPool.Find(obj => !obj.activeSelf);

        // if no inactive afterimage objects, create one
        if (objBehindPlayer == null)
        {
            // The serial is the pool size before adding, e.g. 12 existing objects give "Afterimage
            // 012".
            var serial = _objectPool.Count.ToString("000");
            objBehindPlayer = new GameObject($"Afterimage {serial}", typeof(Afterimage));
            DontDestroyOnLoad(objBehindPlayer);
            objBehindPlayer.SetActive(false);
            _objectPool.Add(objBehindPlayer);
        }

        // get afterimage instance and spawn it
        objBehindPlayer.GetComponent<Afterimage>().Init(
            _playerSprite,
            _heroController.cState.facingRight,
            Plugin.GlobalConfig.Ttl.Value,
            Plugin.GlobalConfig.BeginColor,
            Plugin.GlobalConfig.EndColor);
    }

    private void OnDestroy()
    {
        _objectPool.ForEach(Destroy);
        _objectPool.Clear();
    }
}

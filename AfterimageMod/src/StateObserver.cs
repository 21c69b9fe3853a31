/*
 * Decides each frame whether the hero should leave afterimages, from its state flags and
 * horizontal velocity. Update needs Init first; it reads the velocity, evaluates the state, and
 * only then stores facing and velocity as previous-frame values for the turn and start-walking
 * checks.
 */
using System;
using UnityEngine;

namespace AfterimageMod;

public class StateObserver
{
    public bool ShouldSpawnAfterimage { get; private set; }

    private HeroController _heroController;

    private HeroControllerStates _state;

    private float _velocityX;

    private bool _lastFacingRight;

    private float _lastVelocityX;

    private float _timeLimit;

    private float _timer;

    public void Init(HeroController heroController)
    {
        _heroController = heroController;
        _state = heroController.cState;
    }

    public void Update()
    {
        _timer += Time.deltaTime;
        _velocityX = _heroController.Body.linearVelocityX;
        ShouldSpawnAfterimage = CheckState();

        _lastFacingRight = _state.facingRight;
        _lastVelocityX = _velocityX;
    }

    private bool CheckState()
    {
        if (_state.transitioning)
            return false;

        if (_state.wallSliding)
            return false;

        if (_state.swimming)
            return false;

        if (IsTurning())
        {
            _timer = 0;
            _timeLimit = Plugin.GlobalConfig.TimeWindowOnTurning.Value;
        }
        else if (IsBeginWalking())
        {
            _timer = 0;
            _timeLimit = Plugin.GlobalConfig.TimeWindowOnWalking.Value;
        }

        // A ground turn or start of walking opens a window of configured length allowing spawns;
        // outside it, airborne movement or ground speed above run speed still spawns.
        if (_timer < _timeLimit)
            return true;

        if (IsIdleOrWalking())
            return false;

        return true;
    }

    private bool IsTurning()
    {
        return _state.onGround && _state.facingRight != _lastFacingRight;
    }

    private bool IsBeginWalking()
    {
        return _state.onGround && _velocityX != 0 && _lastVelocityX == 0;
    }

    private bool IsIdleOrWalking()
    {
        return _state.onGround && Math.Abs(_velocityX) <= _heroController.RUN_SPEED;
    }
}

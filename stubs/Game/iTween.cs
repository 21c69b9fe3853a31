// Stand-in for the game's tween library: a move runs in a straight line over its time, in game or
// real time; a shake ends where it started, so nothing is moved.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutSine
    }

    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private float _elapsed;
    private bool _local;
    private bool _realTime;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (var i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._local = args["islocal"] is true;
        tween._realTime = args["ignoretimescale"] is true;
        tween._time = Convert.ToSingle(args["time"]);
        tween._to = (Vector3)args["position"];
        tween._from = tween._local ? target.transform.localPosition : target.transform.position;
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
    }

    private void Update()
    {
        _elapsed += _realTime ? Time.unscaledDeltaTime : Time.deltaTime;
        var t = _time > 0 ? Mathf.Clamp01(_elapsed / _time) : 1f;
        var position = new Vector3(_from.x + (_to.x - _from.x) * t, _from.y + (_to.y - _from.y) * t, _from.z + (_to.z - _from.z) * t);
        if (_local) transform.localPosition = position;
        else transform.position = position;
        if (t >= 1f) Destroy(this);
    }
}

/*
 * Base MonoBehaviour for toggle controls: subclasses supply the Toggle coroutine, and Extra by
 * default just waits one frame.
 */
using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom;

internal abstract class ToggleAction : MonoBehaviour
{
    public abstract IEnumerator Toggle();

    public virtual bool CloseUI { get; set; }

    public virtual IEnumerator Extra()
    {
        yield return null;
    }
}

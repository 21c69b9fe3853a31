// Stand-in for the PlayMaker action that sets the clip of the FSM owner's audio source when its state is entered.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class SetAudioClip : FsmStateAction
    {
        public FsmObject audioClip;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnter()
        {
            Owner.GetComponent<AudioSource>().clip = audioClip.Value as AudioClip;
            Finish();
        }
    }
}

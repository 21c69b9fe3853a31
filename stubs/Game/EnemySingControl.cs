// Stand-in for the game's PlayMaker action by which an enemy reacts to the hero's needolin song.
using System.Runtime.CompilerServices;
using HutongGames.PlayMaker;

public class EnemySingControl : FsmStateAction
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlaySing()
    {
    }
}

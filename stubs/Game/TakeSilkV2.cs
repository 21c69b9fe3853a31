// Stand-in for the game's PlayMaker action that takes silk from the hero when its state is entered.
using System.Runtime.CompilerServices;

namespace HutongGames.PlayMaker.Actions
{
    public class TakeSilkV2 : FsmStateAction
    {
        public FsmInt Amount;

        public FsmEnum TakeSource;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnter()
        {
            HeroController.instance.TakeSilk(Amount.Value);
            Finish();
        }
    }
}

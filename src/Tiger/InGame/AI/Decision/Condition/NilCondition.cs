/*
 * A condition that matches every time; plans start with a shared instance of it.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class NilCondition : InGame.AI.Decision.IUniqueCondition
    {
        public NilCondition()
        { }


        public bool IsMatch() { return true; }
    }
}

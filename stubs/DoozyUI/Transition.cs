// Stand-in for the DoozyUI plugin: only the transition state names that src/ compares against.
namespace DoozyUI
{
    public class Transition
    {
        public enum TransitionState
        {
            Enter, Exit
        }
    }
}

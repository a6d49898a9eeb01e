/*
 * Awake and start steps run in turn; each must call its callback so the next item can begin.
 */
namespace LB_Utility.Singletons
{
    public interface IOrderedInitializable
    {
        void OrderedAwake(OrderedInitializer.InitializationCallback _finishedCallback);
        void OrderedStart(OrderedInitializer.InitializationCallback _finishedCallback);
    }
}

/*
 * Declares a setter that assigns a value of any type by integer property id.
 */
namespace AlnoZa.AppFxApi
{
    public interface IUntypedPropSetter
    {
        void Set(int propId, object value);
    }
}

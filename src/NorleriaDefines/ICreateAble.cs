/*
 * Contract for producing either a copy of this object or a new one.
 */
namespace NorleriaDefines
{
    public interface ICreateAble
    {
        object Clone();

        object CreateNewObject();
    }
}

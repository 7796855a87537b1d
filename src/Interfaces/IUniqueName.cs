/*
 * Gives an object a name that can be read and changed.
 */
namespace GlasshouseEngine.Interfaces
{
    public interface IUniqueName
    {
        string Name { get; set; }
    }
}

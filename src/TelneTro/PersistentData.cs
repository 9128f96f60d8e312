/*
 * Declares an empty PersistentData class with only a parameterless constructor.
 */
namespace TelneTro
{
    public class PersistentData
    {
        public PersistentData()
        {
        }
    }
}

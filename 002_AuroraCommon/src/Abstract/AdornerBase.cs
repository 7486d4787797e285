/*
 * Declares an empty class holding nothing but a parameterless constructor.
 */
namespace Aurora.Common.Abstract
{
    public class AdornerBase
    {
        public AdornerBase()
        {
        }
    }
}

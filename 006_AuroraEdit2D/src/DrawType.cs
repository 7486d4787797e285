/*
 * Names the two drawing styles, Simple and Complex, as an enumeration.
 */
namespace Aurora.Edit2D
{
    public enum DrawType
    {
        Simple,
        Complex
    }
}

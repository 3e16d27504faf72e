/*
 * Maps language codes to explicit numeric identifiers, declared out of numeric order.
 */
namespace SeltaRio.Utility.Enums
{
    public enum Languages
    {
        en = 9,
        jp = 17,
        br = 22,
        de = 7,
        es = 10,
        fr = 12,
        it = 16,
        zh = 4,
        ko = 18
    }
}

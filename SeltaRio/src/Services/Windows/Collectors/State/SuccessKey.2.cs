/*
 * Enumerates success-state keys, with ExcelPath as the only member, valued zero.
 */
namespace SeltaRio.Services.Windows.Collectors.State
{
    public enum SuccessKey
    {
        ExcelPath
    }
}

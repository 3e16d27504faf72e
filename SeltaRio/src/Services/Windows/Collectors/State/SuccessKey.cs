/*
 * Keys for success state. ExcelPath is the only one, with value 0.
 */
namespace SeltaRio.Services.Windows.Collectors.State
{
    public enum SuccessKey
    {
        ExcelPath,
    }
}

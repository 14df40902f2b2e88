/*
 * Five overall status values, from Ok through Disabled, for a caller to report.
 */
namespace PhotoApp.UC_Uwp;
public enum UvOverallStatus
{
    Ok,
    Warning,
    Error,
    Printing,
    Disabled
}

/*
 * Four named states, one of which describes a mod's install status.
 */
namespace TalsaNo
{
    internal enum ModStatus { NotInstalled, UpToDate, Different, Partial }
}

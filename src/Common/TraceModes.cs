/*
 * Tracing choices; Disabled is 0, the default value of the enum.
 */
namespace BackupAgent.Utils.Common
{
    public enum TraceModes
    {
        Disabled,
        OneFile,
        FilePerObject
    }
}

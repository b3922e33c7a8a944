/*
 * The two lock kinds, read and write, such as the one passed to Utils.ExecuteInLock when data is
 * read.
 */
namespace ZaldeTia
{
    public enum LockType
    {
        READ, WRITE
    }
}

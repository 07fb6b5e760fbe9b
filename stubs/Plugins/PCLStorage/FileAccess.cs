// Stand-in for PCLStorage (FileAccess).
namespace PCLStorage
{
    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }
}

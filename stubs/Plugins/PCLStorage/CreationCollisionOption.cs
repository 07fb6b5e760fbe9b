// Stand-in for PCLStorage (CreationCollisionOption).
namespace PCLStorage
{
    /// <summary>
    /// What creating a file or folder does when the name is taken.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }
}

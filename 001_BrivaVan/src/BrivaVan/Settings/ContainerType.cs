/*
 * Content kinds Image, Text and Video, numbered 0 to 2.
 */
namespace BrivaVan.Settings
{
    public enum ContainerType
    {
        Image = 0,
        Text = 1,
        Video = 2
    }
}

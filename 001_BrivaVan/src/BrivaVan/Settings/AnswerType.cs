/*
 * Answer kinds with explicit values 1 to 14 plus Unknown at 0, the default, so an unset AnswerType
 * reads as Unknown.
 */
namespace BrivaVan.Settings
{
    public enum AnswerType
    {
        Unknown = 0,
        Bool = 1,
        Date = 2,
        Dec2 = 3,
        Email = 4,
        Telephone = 5,
        Postcode = 6,
        Template = 7,
        Int = 8,
        Pick = 9,
        Rating = 10,
        Text = 11,
        Sig = 12,
        Selection = 13,
        Photo = 14
    }
}

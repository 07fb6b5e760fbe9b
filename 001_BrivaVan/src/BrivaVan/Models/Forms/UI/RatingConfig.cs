namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The answer limits of a rating question (RatingField); a MaxRating of 0 shows the default number of stars.
    /// </summary>
    public class RatingConfig
    {
        public int MinRating { get; set; }
        public int MaxRating { get; set; }
    }
}

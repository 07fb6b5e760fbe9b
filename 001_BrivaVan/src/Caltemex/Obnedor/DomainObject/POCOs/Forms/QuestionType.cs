/*
 * Enumerates form field answer types, each with a display name taken from data annotations. Values
 * run from 1 to 14, so an uninitialized QuestionType of 0 matches no named member.
 */
using System.ComponentModel.DataAnnotations;

namespace Caltemex.Obnedor.DomainObject.POCOs.Forms
{
    public enum QuestionType
    {
        [Display(Name = "Yes/No")]
        Bool = 1,
        [Display(Name = "Date")]
        Date = 2,
        [Display(Name = "Number (Two places)")]
        Decimal = 3,
        [Display(Name = "Email Address")]
        Email = 4,
        [Display(Name = "Telephone number")]
        Telephone = 5,
        [Display(Name = "Postcode")]
        Postcode = 6,
        [Display(Name = "Template Image")]
        Image = 7,
        [Display(Name = "Number")]
        Integer = 8,
        [Display(Name = "List")]
        Picklist = 9,
        [Display(Name = "Rating")]
        Rating = 10,
        [Display(Name = "Text")]
        Text = 11,
        [Display(Name = "Signature")]
        Signature = 12,
        [Display(Name = "Selection List")]
        SelectionList = 13,
        /// <summary>
        /// Photo holds the highest value, 14. A member added after it without an explicit value
        /// would get 15.
        /// </summary>
        [Display(Name = "Photo")]
        Photo = 14,
    }
}

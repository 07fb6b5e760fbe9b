/*
 * Table row for Engagement_Cultures with an auto-incremented integer key, a culture string and a
 * hidden flag. Each value is stored through SetProperty, with change notification turned off in
 * the constructor.
 */
using SQLite;
using Xamarin.Forms.Internals;
using System.Text;
using BrivaVan.Models;

namespace BrivaVan.Models
{
    [Table("Engagement_Cultures")]
    public class Engagement_Cultures : BaseModel { 
		public Engagement_Cultures()
		{
			// Notification is off for this table model, unlike DutyPageGridItem, which turns it
			// on.
			NotifyIfPropertiesChange = false;
		}

private int ID_private;

public static string ID_PropertyName = "ID";

/// <summary>
/// ID is the primary key, and SQLite assigns it on insert because of the auto-increment attribute.
/// </summary>
[ColumnAttribute("ID"), PrimaryKeyAttribute, NotNullAttribute, AutoIncrementAttribute]
public int ID
{
    get
    {
        return this.ID_private;
    }
    set
    {
        var ignore = SetProperty(this.ID_private, value, val => this.ID_private = val, ID_PropertyName);
    }
}

private string Culture_private;

public static string Culture_PropertyName = "Culture";

[ColumnAttribute("Culture")]
public string Culture
{
    get
    {
        return this.Culture_private;
    }
    set
    {
        var ignore = SetProperty(this.Culture_private, value, val => this.Culture_private = val, Culture_PropertyName);
    }
}

private bool Hidden_private;

public static string Hidden_PropertyName = "Hidden";

[ColumnAttribute("Hidden"), NotNullAttribute]
public bool Hidden
{
    get
    {
        return this.Hidden_private;
    }
    set
    {
        var ignore = SetProperty(this.Hidden_private, value, val => this.Hidden_private = val, Hidden_PropertyName);
    }
}

        /// <summary>
        /// Writes ID, Culture and Hidden with a pipe after each field, for example 3|en|False|; a
        /// null Culture leaves that field empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(this.ID.ToString());
			sb.Append("|");
            if (this.Culture != null)
            {
                sb.Append(this.Culture.ToString());
            }
			sb.Append("|");
            sb.Append(this.Hidden.ToString());
			sb.Append("|");

            return sb.ToString();
        }
    }
}

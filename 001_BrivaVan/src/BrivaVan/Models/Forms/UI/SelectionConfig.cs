using System.Collections.Generic;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The choices of a selection-list question (SelectionListField): at most MaxSelections of them, when set.
    /// </summary>
    public class SelectionConfig
    {
        public IEnumerable<string> Picklist { get; set; }
        public int? MaxSelections { get; set; }
        /// <summary>
        /// How many choices are selected now.
        /// </summary>
        public int CurrentSelections { get; set; }
    }
}

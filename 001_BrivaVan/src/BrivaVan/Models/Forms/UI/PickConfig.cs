using System.Collections.Generic;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The choices of a pick-one question (PickField).
    /// </summary>
    public class PickConfig
    {
        public IEnumerable<string> Picklist { get; set; }
    }
}

/*
 * Declares form loading: LoadForm returns a FormRetriever.FormLoadState that IsFormLoadOkay
 * judges, and ShowLoadFormsFailureAlerts reports on a list of forms.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form
{
    public interface ILoadFormWorkflow
    {
        Task<FormRetriever.FormLoadState> LoadForm(FormItem form, bool deepPopulation = false);
        void ShowLoadFormsFailureAlerts(IList<FormItem> formItems);
        bool IsFormLoadOkay(FormRetriever.FormLoadState loadState);
        string GetLanguageCode();
    }
}

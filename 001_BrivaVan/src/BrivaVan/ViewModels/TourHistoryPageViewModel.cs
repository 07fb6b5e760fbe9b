/*
 * Shows a list of tour logs handed over through navigation. OnNavigatedTo copies the list passed
 * under the "TourLogs" parameter into the Logs collection, and the other navigation callbacks do
 * nothing.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using BrivaVan.Models;
using Unity;
namespace BrivaVan.ViewModels
{
    public class TourHistoryPageViewModel : BindableBase, INavigationAware, INavigatedAware, INavigatingAware
    { 
       
        private readonly INavigationService _navigationService;
        [InjectionConstructor]
        public TourHistoryPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        private ObservableCollection<TourLog> _logs;

        public ObservableCollection<TourLog> Logs
        {
            get { return _logs; }
            set
            {
                this.SetProperty(ref _logs, value);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
            if(parameters.ContainsKey("TourLogs"))
            {
                // The parameter must be an IList<TourLog>. Otherwise the as-cast yields null, and
                // the ObservableCollection constructor throws ArgumentNullException.
                Logs = new ObservableCollection<TourLog>(parameters["TourLogs"] as IList<TourLog>);
            }
        }
        
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

       
    }

}

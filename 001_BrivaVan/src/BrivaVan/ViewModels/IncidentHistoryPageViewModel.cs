/*
 * Shows the incident logs passed in through navigation, newest first, and passes a tour flag back
 * to the page it returns to. OnNavigatingTo fills Logs before the page appears, and OnNavigatedTo
 * stores the flag for OnNavigatedFrom to forward.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Models;

namespace BrivaVan.ViewModels
{
    public class IncidentHistoryPageViewModel : BindableBase, INavigationAware
    {
        private ObservableCollection<IncidentLog> _logs;

        public ObservableCollection<IncidentLog> Logs
        {
            get => _logs;
            set => SetProperty(ref _logs, value);
        }
        private bool _navigatedFromTour;

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (_navigatedFromTour)
            {
                parameters.Add("NavigateFromTour", true);
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing key counts as false, so the flag is only set when the caller sends it.
            _navigatedFromTour = parameters.ContainsKey("NavigateFromTour") ? parameters.GetValue<bool>("NavigateFromTour") : false;
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IncidentLogs"))
            {
                var IncidentLogs = (IList<IncidentLog>)parameters["IncidentLogs"];
                // Without the key, Logs keeps its earlier value. With it, logs updated at 09:00
                // and 10:00 list 10:00 first.
                Logs = new ObservableCollection<IncidentLog>(IncidentLogs.OrderByDescending(item => item.LastUpdated).ToList());

            }
        }
    }
}

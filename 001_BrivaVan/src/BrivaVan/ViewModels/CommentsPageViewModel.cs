/*
 * View model for a comment editor that round-trips its text through navigation parameters. Arrival
 * loads "comment", sets EnableControl from "ReadOnly" (editable when absent) and remembers
 * "NavigateFromTour". Leaving writes the comment back, never as null, and echoes the tour flag so
 * the returning page receives it.
 */
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;

namespace BrivaVan.ViewModels
{
    public class CommentsPageViewModel : BindableBase, INavigationAware
    {
        private readonly IActivityIndicatorService _activityIndicatorService;
        private string _comment;
        private bool _enableControl;
        /// <summary>
        /// Kept from OnNavigatedTo so OnNavigatedFrom can pass the tour flag back.
        /// </summary>
        private bool _navigatedFromTour;

        public CommentsPageViewModel(IActivityIndicatorService activityIndicatorService)
        {
            _activityIndicatorService = activityIndicatorService;
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        public bool EnableControl
        {
            get { return _enableControl; }
            set { SetProperty(ref _enableControl, value); }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // A null comment becomes an empty string, so the receiving page always gets a string.
            if (string.IsNullOrEmpty(Comment))
            {
                Comment = string.Empty;
            }
            parameters.Add("comment", Comment);
            if (_navigatedFromTour) parameters.Add("NavigateFromTour", true);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            _activityIndicatorService.ShowLoading(false);
            if (parameters.ContainsKey("comment"))
            {
                var recievedComment = (string)parameters["comment"];
                // An empty incoming comment leaves the current Comment unchanged.
                if (!string.IsNullOrEmpty(recievedComment))
                {
                    Comment = recievedComment;
                }
            }

            if (parameters.ContainsKey("ReadOnly"))
            {
                // "ReadOnly" true disables editing; the cast throws if the stored value is not a
                // bool.
                EnableControl = !(bool)parameters["ReadOnly"];
            }
            else
            {
                EnableControl = true;
            }

            _navigatedFromTour = (parameters.ContainsKey("NavigateFromTour")) ? parameters.GetValue<bool>("NavigateFromTour") : false;
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }
    }
}

using System.Collections.Generic;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Read-only page with up to three notes: tour, location and checkpoint notes on the tour and
    /// audit pages, or form, section and question help on the form pages.
    /// </summary>
    public class NotesPageViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Keys of the "noteInfo" dictionary, in the order the notes are shown.
        /// </summary>
        public enum NoteSection
        {
            NOTE_ONE,
            NOTE_TWO,
            NOTE_THREE
        }

        private readonly IActivityIndicatorService _activityIndicatorService;
        private string _noteOne;
        private string _noteTwo;
        private string _noteThree;
        private FormItem _formItem;

        public NotesPageViewModel(IActivityIndicatorService activityIndicatorService)
        {
            _activityIndicatorService = activityIndicatorService;
        }

        public string NoteOne
        {
            get => _noteOne;
            set => SetProperty(ref _noteOne, value);
        }

        public string NoteTwo
        {
            get => _noteTwo;
            set => SetProperty(ref _noteTwo, value);
        }

        public string NoteThree
        {
            get => _noteThree;
            set => SetProperty(ref _noteThree, value);
        }

        /// <summary>
        /// The form pages get their form back, as they do from the question page.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (_formItem != null && !parameters.ContainsKey("FormItem"))
            {
                parameters.Add("FormItem", _formItem);
            }
        }

        /// <summary>
        /// "noteInfo" is a dictionary keyed by section, or (from TourLocationPageV184) a list of
        /// the non-blank notes in order. A missing section stays null.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The pages that open this one show the loading indicator as they leave.
            _activityIndicatorService.ShowLoading(false);

            if (parameters.ContainsKey("FormItem"))
            {
                _formItem = parameters.GetValue<FormItem>("FormItem");
            }

            if (parameters["noteInfo"] is Dictionary<NoteSection, string> notes)
            {
                notes.TryGetValue(NoteSection.NOTE_ONE, out var noteOne);
                notes.TryGetValue(NoteSection.NOTE_TWO, out var noteTwo);
                notes.TryGetValue(NoteSection.NOTE_THREE, out var noteThree);
                NoteOne = noteOne;
                NoteTwo = noteTwo;
                NoteThree = noteThree;
            }
            else if (parameters["noteInfo"] is List<string> noteList)
            {
                NoteOne = noteList.Count > 0 ? noteList[0] : null;
                NoteTwo = noteList.Count > 1 ? noteList[1] : null;
                NoteThree = noteList.Count > 2 ? noteList[2] : null;
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}

/*
 * View state for a scheduled tour: on-time and can-start flags plus timer and text colour strings.
 * Each setter raises change notification through SetProperty, using a property-name field.
 */
using SQLite;

namespace BrivaVan.Models
{
    public class ScheduleTourInfo:BaseModel
    {
        /// <summary>
        /// Here the name strings are private instance fields, not public statics as in the other
        /// models, so callers cannot use them as notification names.
        /// </summary>
        private string IsOnTime_PropertyName = "IsOnTime";
        bool _isOnTime;
        public bool IsOnTime
        {
            get { return _isOnTime; }
            set { SetProperty(_isOnTime, value, val => _isOnTime = val, IsOnTime_PropertyName); }
        }

        private string TourCanBeStarted_PropertyName = "TourCanBeStarted";
        private bool _tourCanBeStarted;

        public bool TourCanBeStarted
        {
            get { return _tourCanBeStarted; }
            set { SetProperty(_tourCanBeStarted, value, val => _tourCanBeStarted = val, TourCanBeStarted_PropertyName); }
        }

        private string TimerColor_PropertyName = "TimerColor";
        private string _timerColor;
        public string TimerColor
        {
            get { return _timerColor; }
            set { SetProperty(_timerColor, value, val => _timerColor = val, TimerColor_PropertyName); }
        }

        private string TextColor_PropertyName = "TextColor";
        private string _textColor;
        public string TextColor
        {
            get { return _textColor; }
            set { SetProperty(_textColor, value, val => _textColor = val, TextColor_PropertyName); }
        }
    }
}

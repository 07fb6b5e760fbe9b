using System;
using System.Collections.Generic;
using BrivaVan.Models.Forms.UI;
using BrivaVan.ViewModels;

namespace BrivaVan.Utilities.Forms
{
    /// <summary>
    /// Adds the answer limits of a question to the notes that the notes page shows for it.
    /// </summary>
    public static class FormNoteHelper
    {
        private const string DATE_FORMAT = "dd-MM-yyyy";

        /// <summary>
        /// Appends "Min : x Max : y" to the question's note (NOTE_THREE), adding the note when the
        /// question has no help text. Max is shown only when it is above Min, as on the question
        /// page. Questions without limits (both 0, or no dates) leave the notes unchanged.
        /// </summary>
        public static void SetupMinMaxValueInNotePage(QuestionItem questionItem, Dictionary<NotesPageViewModel.NoteSection, string> noteInfo)
        {
            string minMaxText = GetMinMaxText(questionItem?.AnswerConfig);
            if (string.IsNullOrEmpty(minMaxText))
            {
                return;
            }

            noteInfo.TryGetValue(NotesPageViewModel.NoteSection.NOTE_THREE, out string questionNote);
            noteInfo[NotesPageViewModel.NoteSection.NOTE_THREE] = string.IsNullOrEmpty(questionNote)
                ? minMaxText
                : questionNote + Environment.NewLine + minMaxText;
        }

        private static string GetMinMaxText(object answerConfig)
        {
            switch (answerConfig)
            {
                case IntConfig intConfig:
                    return GetMinMaxText(intConfig.MinInteger, intConfig.MaxInteger, intConfig.MinInteger.ToString(), intConfig.MaxInteger.ToString());
                case DecimalConfig decimalConfig:
                    return GetMinMaxText(decimalConfig.MinDouble, decimalConfig.MaxDouble, decimalConfig.MinDouble.ToString(), decimalConfig.MaxDouble.ToString());
                case TextConfig textConfig:
                    return GetMinMaxText(textConfig.MinLength, textConfig.MaxLength, textConfig.MinLength.ToString(), textConfig.MaxLength.ToString());
                case DateConfig dateConfig:
                    // DateTime.MinValue stands for a limit the schema leaves out.
                    string minDate = dateConfig.MinDate != DateTime.MinValue ? "Min : " + dateConfig.MinDate.ToString(DATE_FORMAT) : string.Empty;
                    string maxDate = dateConfig.MaxDate != DateTime.MinValue ? " Max : " + dateConfig.MaxDate.ToString(DATE_FORMAT) : string.Empty;
                    return (minDate + maxDate).Trim();
                default:
                    return null;
            }
        }

        private static string GetMinMaxText(double min, double max, string minText, string maxText)
        {
            if (min == 0 && max == 0)
            {
                return null;
            }
            return "Min : " + minText + (max > min ? " Max : " + maxText : string.Empty);
        }
    }
}

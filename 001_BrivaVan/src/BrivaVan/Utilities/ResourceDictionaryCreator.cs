/*
 * Builds the app's theme at run time. It reads colours, font and language from the configuration
 * manager and writes text, value converters and styles into the application's resource dictionary
 * under fixed string keys that views look up. SetResourceDictionary is the full entry point: it
 * installs the dictionary, calls SetLanguage for localised text and converters, resolves the font
 * family, and then adds the styles, which need that font and the theme colours. SetLanguage can
 * also be called alone to refresh text and converters. The dictionary, colours, language, font and
 * config are static, so every instance shares them and the latest call decides what is stored.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using BrivaVan.Converter;
using BrivaVan.CustomControls;
using BrivaVan.Interfaces;
using BrivaVan.Models.Config;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Utilities
{
    /// <summary>
    /// App theme creator
    /// </summary>
    public class ResourceDictionaryCreator : IResourceDictionaryCreator
    {
        /// <summary>
        /// The value is captured when the type is first used, so Application.Current must already
        /// exist then. If its Resources is null at that moment, the field stays null until
        /// SetResourceDictionary replaces it. Because the field is static, every instance writes
        /// into this one dictionary.
        /// </summary>
        private static ResourceDictionary _resourceDictionary = Application.Current.Resources;

        /// <summary>
        /// SetResourceDictionary sets this before any style is built. The style builders read its
        /// members either as raw values or through Color.FromHex.
        /// </summary>
        private static ThemeColours _themeColours;
        /// <summary>
        /// SetLanguage reads this from the configuration manager.
        /// AddLanguageSpecificTextToResourceDictionary reads its AppText, so that public method
        /// needs this to be set first, either by SetLanguage or by an earlier run.
        /// </summary>
        private static Language _language;
        /// <summary>
        /// Holds the platform font name that FontsManager resolves for the configured family. Text
        /// styles use it, while icon styles look up the fixed icon font from FontsManager directly.
        /// </summary>
        private static string _fontFamilyName;
        /// <summary>
        /// Config snapshot taken by SetResourceDictionary. The layout-dependent builders read
        /// HomeScreenButtonsLayout from it.
        /// </summary>
        private static BrivaVanConfig _config;

        /// <summary>
        /// Injected services. The configuration manager supplies config and language, and it is
        /// also handed to converters that need theme or config data. The translator is handed to
        /// converters that produce localised text.
        /// </summary>
        private readonly IConfigurationManager _configurationManager;
        private readonly ITranslator _translator;

        /// <summary>
        /// Only stores the two services. Nothing is written to the resources until
        /// SetResourceDictionary or SetLanguage is called.
        /// </summary>
        public ResourceDictionaryCreator(IConfigurationManager configurationManager, ITranslator translator)
        {
            _configurationManager = configurationManager;
            _translator = translator;
        }

        /// <summary>
        /// Full rebuild, and the order matters. SetLanguage needs the dictionary installed, and
        /// AddStylesToResourceDictionary reads both _themeColours and _fontFamilyName, so the font
        /// lookup has to stay before the style step.
        /// </summary>
        public void SetResourceDictionary()
        {
            // The config is read once per call. A replaced config object on the manager is only
            // picked up when this method runs again.
            _config = _configurationManager.Config;
            _themeColours = _config.ThemeColours;

            // A new empty dictionary is created only when the static capture found no resources.
            // Otherwise the existing dictionary is reused and its entries are overwritten key by
            // key.
            if (_resourceDictionary == null) _resourceDictionary = new ResourceDictionary();

            // Reinstalls the dictionary as the application's resources, so key lookups from pages
            // resolve against the entries written below.
            Application.Current.Resources = _resourceDictionary;

            SetLanguage();

            // Maps the configured font family name to the name FontsManager holds for it. The
            // configured name has to be a key in that dictionary.
            _fontFamilyName = FontsManager.Instance.FontsDictionary[_config.FontFamilyName];

            // Styles go in last because they read _fontFamilyName. The StringToColorConvert
            // converter is also registered in that step, so a SetLanguage-only refresh does not
            // replace it.
            AddStylesToResourceDictionary();
        }

        /// <summary>
        /// Reads the current language, rewrites its text entries, then recreates every converter.
        /// SetResourceDictionary calls this, and it can also be called alone after a language
        /// change. It writes into the static dictionary, which must already be non-null.
        /// </summary>
        public void SetLanguage()
        {
            // CurrentLanguage is read fresh on each call, so a caller changes the language on the
            // configuration manager first and then calls this.
            _language = _configurationManager.CurrentLanguage;
            AddLanguageSpecificTextToResourceDictionary();

            // Each call creates new converter instances, replacing the previous ones under the
            // same keys. Converters built with the translator or configuration manager get the
            // current service references.
            AddConvertersToResourceDictionary();
        }

        /// <summary>
        /// Add Styles to Resource Dictionary.
        /// App Theme Creator
        /// </summary>
        private void AddStylesToResourceDictionary()
        {
            // Each style is stored under an explicit key, so a view uses it only by naming that
            // key; it is not applied implicitly by type. The key string, not the builder's name,
            // is what pages reference, and some differ: IconNoBorderButtonStyle uses
            // GetIconRoundButtonStyle and CustomIconEntryStyle uses GetCustomEntryIconStyle. The
            // indexer replaces any earlier entry with the same key.
            _resourceDictionary["RegistrationLoginStyle"] = GetRegLoginEntryStyle();
            _resourceDictionary["EntryStyle"] = GetEntryStyle();
            _resourceDictionary["UnderlineEntryStyle"] = GetUnderlineEntryStyle();
            _resourceDictionary["LabelStyle"] = GetLabelStyle();
            _resourceDictionary["HomeScreenLabelStyle"] = GetHomeScreenLabelStyle();
            _resourceDictionary["BoldLabelStyle"] = GetBoldLabelStyle();
            _resourceDictionary["LoginButtonStyle"] = GetLoginButtonStyle();
            _resourceDictionary["ManagerAppPickerStyle"] = GetManagerAppPickerStyle();
            _resourceDictionary["PickerStyle"] = GetPickerStyle();
            _resourceDictionary["LayoutStyle"] = GetLayoutStyle();
            _resourceDictionary["ListPageStyle"] = GetListPageStyle();
            _resourceDictionary["AbsoluteLayoutNavigationBarStyle"] = GetAbsoluteLayoutNavigationBarStyle();
            _resourceDictionary["ListViewCellStyle"] = GetListViewCellStyle();
            _resourceDictionary["NavigationPageStyle"] = GetNavigationPageStyle();
            _resourceDictionary["ActionItemLayoutStyle"] = GetActionItemLayoutStyle();
            _resourceDictionary["FrameStyle"] = GetFrameStyle();
            _resourceDictionary["IconButtonStyle"] = GetIconButtonStyle();
            _resourceDictionary["IconLabelStyle"] = GetIconLabelStyle();
            _resourceDictionary["CustomContentPageStyle"] = GetCustomContentPageStyle();
            _resourceDictionary["CustomLoginIconLabelStyle"] = GetCustomLoginIconLabelStyle();
            _resourceDictionary["CustomDarkIconLabelStyle"] = GetCustomDarkIconLabelStyle();
            _resourceDictionary["CustomTransparentDarkIconLabelStyle"] = GetCustomTransparentDarkIconLabelStyle();
            _resourceDictionary["DarkIconLabelStyle"] = GetDarkIconLabelStyle();
            _resourceDictionary["BottomBarLayoutStyle"] = GetBottomBarLayoutStyle();

            _resourceDictionary["CustomSectionLabelStyle"] = GetCustomSectionLabelStyle();
            _resourceDictionary["CustomLightLabelStyle"] = GetCustomLightLabelStyle();
            _resourceDictionary["CustomContentLabelStyle"] = GetCustomContentLabelStyle();
            _resourceDictionary["CustomLightBoxViewStyle"] = GetCustomLightBoxViewStyle();

            // This converter is registered here among the styles rather than in
            // AddConvertersToResourceDictionary, so only a full SetResourceDictionary call
            // rebuilds it.
            _resourceDictionary["StringToColorConvert"] = GetStringToColorCoverter();

            _resourceDictionary["TagLabelStyle"] = GetTagLabelStyle();
            _resourceDictionary["DarkLayoutStyle"] = GetDarkLayoutStyle();
            _resourceDictionary["DarkIconButtonStyle"] = GetDarkIconButtonStyle();
            _resourceDictionary["LightIconButtonStyle"] = GetLightIconButtonStyle();

            // TickCrossButtonStyle and IconNoBorderButtonStyle both use the icon font. They differ
            // in size, and only the second one gets theme colours.
            _resourceDictionary["TickCrossButtonStyle"] = GetTickCrossButtonStyle();
            _resourceDictionary["IconNoBorderButtonStyle"] = GetIconRoundButtonStyle();
            _resourceDictionary["TransparentIconLabelStyle"] = GetTransparentIconLabelStyle();
            _resourceDictionary["CustomSwitchLayoutStyle"] = GetCustomSwitchLayoutStyle();
            _resourceDictionary["CustomIconEntryStyle"] = GetCustomEntryIconStyle();
            _resourceDictionary["LightButtonStyle"] = GetLightButtonStyle();
            _resourceDictionary["SingleLinePickerStyle"] = GetSingleLinePickerStyle();
            _resourceDictionary["AlternativeListViewStyle"] = GetAlternativeListViewStyle();

            // The next four keys style custom input controls. The date picker's key is
            // CustomerDatePickerStyle, and views must use that exact string.
            _resourceDictionary["ToolbarPickeriOSStyle"] = GetToolbarPickerIOSStyle();
            _resourceDictionary["EditorStyle"] = GetCustomEditorStyle();
            _resourceDictionary["CustomerDatePickerStyle"] = GetCustomDatePickerStyle();
            _resourceDictionary["CustomTimePickerStyle"] = GetCustomTimePickerStyle();

            // Variants of the icon label and navigation page that target the ManagerApp control
            // types instead of the main ones.
            _resourceDictionary["ManagerAppCustomIconStyle"] = GetManagerAppCustomIconLabelStyle();
            _resourceDictionary["ManagerAppCustomNavigationPageStyle"] = GetManagerAppCustomNavigationPageStyle();
        }

        /// <summary>
        /// Has the same setters as GetNavigationPageStyle but targets
        /// ManagerAppCustomNavigationPage. Bar colours are parsed from hex, the title uses the
        /// configured font, FontName gets the icon font, and the title colour is the raw
        /// MainContrast value.
        /// </summary>
        private object GetManagerAppCustomNavigationPageStyle() =>
            new Style(typeof(ManagerAppCustomNavigationPage))
            {
                Setters =
                {
                    new Setter { Property = ManagerAppCustomNavigationPage.TitleFontNameProperty, Value = _fontFamilyName },
                    new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = NavigationPage.BarTextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = ManagerAppCustomNavigationPage.FontNameProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = ManagerAppCustomNavigationPage.NavigationBarTitleColorProperty, Value = _themeColours.MainContrast }
                }
            };

        /// <summary>
        /// Icon label with a fixed size of 20 in the icon font. Its background and text colours
        /// take the raw Background and BackgroundContrast values.
        /// </summary>
        private object GetManagerAppCustomIconLabelStyle() =>
            new Style(typeof(ManagerAppCustomIconLabel))
            {
                Setters =
                {
                    new Setter{Property = Label.FontFamilyProperty, Value =  FontsManager.Instance.FontsDictionary["InnoIcons"]},
                    new Setter{Property = Label.FontSizeProperty, Value =  20},
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background },
                    new Setter{Property = Label.TextColorProperty, Value = _themeColours.BackgroundContrast},
                }
            };

        /// <summary>
        /// The time picker, date picker and editor styles share one pattern: background from
        /// Background and text from BackgroundContrast. None of them has a font setter, so these
        /// controls keep their default font.
        /// </summary>
        private object GetCustomTimePickerStyle() =>
            new Style(typeof(CustomTimePicker))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background },
                    new Setter { Property = TimePicker.TextColorProperty, Value = _themeColours.BackgroundContrast }
                }
            };

        /// <summary>
        /// Date picker counterpart of the time picker style, with identical colours.
        /// </summary>
        private object GetCustomDatePickerStyle() =>
            new Style(typeof(CustomDatePicker))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background },
                    new Setter { Property = DatePicker.TextColorProperty, Value = _themeColours.BackgroundContrast }
                }
            };

        /// <summary>
        /// Editor counterpart with the same Background and BackgroundContrast pair, with the text
        /// colour set through Editor.TextColorProperty.
        /// </summary>
        private object GetCustomEditorStyle() =>
            new Style(typeof(CustomEditor))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background },
                    new Setter { Property = Editor.TextColorProperty, Value = _themeColours.BackgroundContrast }
                }
            };

        /// <summary>
        /// Creates the converter registered under StringToColorConvert. It takes no services.
        /// </summary>
        private object GetStringToColorCoverter() =>
            new StringToColorConverter();

        /// <summary>
        /// This method adds the localised text of the current language to the Resource Dictionary.
        /// It is called from the <c>SetLanguage</c> method.
        ///
        /// Error codes are added with their keys prefixed with ErrorCode_.
        /// </summary>
        public void AddLanguageSpecificTextToResourceDictionary()
        {
            // Copies every AppText entry. The key is stored after passing through
            // FirstCharToUpper, and the value is cast with as string, so any value that is not a
            // string, such as a nested object, is stored as null under its key. _language must be
            // non-null when this loop starts.
            foreach (var key in _language?.AppText.Keys)
            {
                // Writing through the indexer overwrites a key already present from an earlier
                // language. Keys the new language lacks keep whatever value they had before.
                _resourceDictionary[key.FirstCharToUpper()] = _language.AppText[key] as string;
            }

            // Starts empty, so when the language has no errorCodes entry the loop below simply
            // adds nothing.
            var errorDict = new Dictionary<int, string>();

            // Comparing with == true turns the null from a missing language or AppText into false.
            if (_language?.AppText?.ContainsKey("errorCodes") == true)
            {
                // The errorCodes value is turned into text with ToString, which must yield a JSON
                // object whose property names are integers. For example, {"404":"Not found"}
                // becomes key 404 with value "Not found". Malformed JSON, or names that are not
                // integers, make Json.NET's DeserializeObject throw.
                errorDict = JsonConvert.DeserializeObject<Dictionary<int, string>>((_language?.AppText["errorCodes"]).ToString());
            }
            // DeserializeObject returns null when the text is the JSON literal null, and this
            // guard skips that case.
            if (errorDict != null)
            {
                // Each code becomes a resource named ErrorCode_ followed by the number, so code
                // 404 is stored under "ErrorCode_404" and views look it up by that key.
                foreach (var key in errorDict.Keys)
                {
                    _resourceDictionary[$"{"ErrorCode_"}{key}"] = errorDict.ContainsKey(key) ? errorDict[key] : null;
                }
            }
        }

        /// <summary>
        /// Add Converters to Resource Dictionary.
        /// </summary>
        private void AddConvertersToResourceDictionary()
        {
            // Registers every value converter under its key, creating new instances on each call.
            // Converters given _configurationManager read theme or config data from it, those
            // given _translator produce localised text, and the rest take no services. Keys and
            // builder names can differ; for example, FlexibleTourToIsEnabledConverter is built by
            // GetFlexibleTourToColorConverter. The "inverter" and InverseBoolConverter keys hold
            // instances of two different types.
            _resourceDictionary["inverter"] = GetNegateBoolConverter();
            _resourceDictionary["badgeVisibilityConverter"] = GetBadgeVisibilityConverter();
            _resourceDictionary["UsernameConverter"] = GetUsernameConverter();
            _resourceDictionary["SharedTextConverter"] = GetSharedTextConveter();
            _resourceDictionary["TourStateConverter"] = GetTourStateConverter();
            _resourceDictionary["IncidentStateConverter"] = GetIncidentStateConverter();
            _resourceDictionary["TourLocationVisitedToColorConverter"] = GetTourLocationVisitedToColorConverter();
            _resourceDictionary["TickCrossVisibilityConverter"] = GetTickCrossVisibilityConverter();
            _resourceDictionary["StringToIconConverter"] = GetStringToIconConverter();
            _resourceDictionary["TourLocationToTagTypeIdConverter"] = GetTourLocationToTagTypeIdConverter();
            _resourceDictionary["TourLocationIsAccessibleToTextColorConverter"] = GetTourLocationIsAccessibleToTextColorConverter();
            _resourceDictionary["TagTypeIdToIconConverter"] = GetTagTypeIdToIconConverter();
            _resourceDictionary["FlexibleTourToIsEnabledConverter"] = GetFlexibleTourToColorConverter();
            _resourceDictionary["StateToTickCrossIconConverter"] = GetStateToTickCrossIconConverter();
            _resourceDictionary["CoordinateTextToIconConverter"] = GetCoordinateTextToIconConverter();
            _resourceDictionary["TagCodeToIconConverter"] = GetTagCodeToIconConverter();
            _resourceDictionary["LocChildrenVisibilityConverter"] = GetLocChildrenVisibilityConverter();
            _resourceDictionary["TapColorConverter"] = GetTapColorConverter(_configurationManager);
            _resourceDictionary["AppUserModeToIconConverter"] = GetAppUserModeToIconConverter();
            _resourceDictionary["KeyToTextConverter"] = GetKeyToTextConverter();
            _resourceDictionary["DisplayOrderColorConverter"] = GetDisplayOrderColorConverter();
            _resourceDictionary["QuestionStatusToColorConverter"] = GetQuestionStatusToColorConverter();
            _resourceDictionary["FormStatusToTextColorConverter"] = GetFormStatusToTextColorConverter();
            _resourceDictionary["QuestionStatusToIconConverter"] = GetQuestionStatusToIconConverter();
            _resourceDictionary["HistoryToVisibilityConverter"] = GetHistoryToVisibilityConverter();
            _resourceDictionary["UTCTimeToLocalTimeConverter"] = GetUTCTimeToLocalTimeConverter();
            _resourceDictionary["SearchForWorkTimeConverter"] = GetSearchForWorkTimeConverter();
            _resourceDictionary["TimeToLongDateStringConverter"] = GetTimeToLongDateStringConverter();
            _resourceDictionary["CallTypeToTextConverter"] = GetCallTypeToTextConverter();
            _resourceDictionary["InverseBoolConverter"] = GetInverseBoolConverter();
            _resourceDictionary["BoolToBackgroundColorConverter"] = GetBoolToBackgroundColorConverter();
            _resourceDictionary["BoolToInverseBackgroundColorConverter"] = GetBoolToInverseBackgroundConverter();
            _resourceDictionary["SearchForWorkTypeToVisibilityConverter"] = GetSearchForWorkTypeToVisibilityConverter();
            _resourceDictionary["SearchForWorkItemToTextConverter"] = GetSearchForWorkItemToTextConverter();
            _resourceDictionary["SearchForWorkItemToFontSizeConverter"] = GetSearchForWorkItemToFontSizeConverter();
            _resourceDictionary["SearchForWorkItemToPaddingConverter"] = GetSearchForWorkItemToPaddingConverter();
            _resourceDictionary["SearchForWorkItemToTextDecorationConverter"] = GetSearchForWorkItemToTextDecorationConverter();
            _resourceDictionary["WorkSummaryDistanceToTextConverter"] = GetWorkSummaryDistanceToTextConverter();
            _resourceDictionary["AddressToTextConverter"] = GetAddressToTextConverter();
            _resourceDictionary["DurationToTimeSpanConverter"] = GetDurationToTimeSpanConverter();
        }

        /// <summary>
        /// Each builder below creates one fresh converter. The injected service it receives, if
        /// any, is its only link to this class's state.
        /// </summary>
        private object GetTagTypeIdToIconConverter() =>
            new TagTypeIdToIconConverter();

        /// <summary>
        /// Both background-colour converters receive the configuration manager; what they return is
        /// decided inside the converter types.
        /// </summary>
        private object GetBoolToInverseBackgroundConverter() =>
            new BoolToInverseBackgroundColorConverter(_configurationManager);

        private object GetBoolToBackgroundColorConverter() =>
            new BoolToBackgroundColorConverter(_configurationManager);

        private object GetInverseBoolConverter() =>
            new InverseBoolConverter();

        private object GetTimeToLongDateStringConverter() =>
            new TimeToLongDateStringConverter();

        private object GetUTCTimeToLocalTimeConverter() =>
            new UTCTimeToLocalTimeConverter();

        private object GetSearchForWorkTimeConverter() =>
            new SearchForWorkTimeConverter();

        private object GetQuestionStatusToIconConverter() =>
            new QuestionStatusToIconConverter();

        private object GetDisplayOrderColorConverter() =>
            new DisplayOrderColorConverter(_configurationManager);

        /// <summary>
        /// The converters built with the translator receive the same instance that was injected
        /// here: KeyToText, TagCode, CoordinateText, Username, TourState, IncidentState and
        /// CallType. Username also receives the configuration manager.
        /// </summary>
        private object GetKeyToTextConverter() =>
            new KeyToTextConverter(_translator);

        private object GetQuestionStatusToColorConverter() =>
            new QuestionStatusToColorConverter();

        private object GetFormStatusToTextColorConverter() =>
            new FormStatusToTextColorConverter(_configurationManager);

        private object GetAppUserModeToIconConverter() =>
            new AppUserModeToIconConverter();

        /// <summary>
        /// Takes the configuration manager as a parameter. AddConvertersToResourceDictionary passes
        /// the field, so the result matches the other config-based builders.
        /// </summary>
        private object GetTapColorConverter(IConfigurationManager configurationManager) =>
            new TapColorConverter(configurationManager);

        private object GetTagCodeToIconConverter() =>
            new TagCodeToIconConverter(_translator);

        private object GetCoordinateTextToIconConverter() =>
            new CoordinateTextToIconConverter(_translator);

        private object GetNegateBoolConverter() => new NegateBooleanConverter();

        /// <summary>
        /// The only converter here that gets both the configuration manager and the translator.
        /// </summary>
        private object GetUsernameConverter() => new UsernameConverter(_configurationManager, _translator);

        private object GetBadgeVisibilityConverter() => new BadgeVisibilityConverter();

        private object GetSharedTextConveter() => new SharedTextConverter(_configurationManager);

        private object GetTourStateConverter() => new TourStateConverter(_translator);

        private object GetIncidentStateConverter() => new IncidentStateConverter(_translator);

        private object GetTourLocationVisitedToColorConverter() => new TourLocationVisitedToColorConverter();

        private object GetTickCrossVisibilityConverter() => new TickCrossVisibilityConverter();

        private object GetLocChildrenVisibilityConverter() => new LocChildrenVisibilityConverter();

        private object GetStringToIconConverter() => new StringToIconConverter();

        private object GetTourLocationToTagTypeIdConverter() => new TourLocationToTagTypeIdConverter();

        private object GetTourLocationIsAccessibleToTextColorConverter() => new TourLocationIsAccessibleToTextColorConverter(_configurationManager);

        private object GetStateToTickCrossIconConverter() => new StateToTickCrossIconConverter();

        private object GetFlexibleTourToColorConverter() => new FlexibleTourToColorConverter(_configurationManager);

        private object GetHistoryToVisibilityConverter() => new HistoryToVisibilityConverter();

        private object GetSearchForWorkTypeToVisibilityConverter() => new SearchForWorkTypeToVisibilityConverter();

        private object GetSearchForWorkItemToTextConverter() => new SearchForWorkItemToTextConverter();
        private object GetWorkSummaryDistanceToTextConverter() => new WorkSummaryDistanceToTextConverter();

        private object GetSearchForWorkItemToFontSizeConverter() => new SearchForWorkItemToFontSizeConverter();

        private object GetSearchForWorkItemToPaddingConverter() => new SearchForWorkItemToPaddingConverter();

        private object GetSearchForWorkItemToTextDecorationConverter() => new SearchForWorkItemToTextDecorationConverter();

        private object GetCallTypeToTextConverter() => new CallTypeToTextConverter(_translator);

        private object GetAddressToTextConverter() => new AddressToTextConverter();

        private object GetDurationToTimeSpanConverter() => new DurationToTimeSpanConverter();

        /// <summary>
        /// Picker text uses InputText and the underline uses Main, both as raw theme values. The
        /// configured font is passed through the control's FontName property.
        /// </summary>
        private Style GetPickerStyle() =>
            new Style(typeof(CustomPicker))
            {
                Setters =
                {
                    new Setter { Property = Picker.TextColorProperty, Value = _themeColours.InputText },
                    new Setter { Property = CustomPicker.FontNameProperty, Value = _fontFamilyName },
                    new Setter { Property = CustomPicker.UnderlineColorProperty, Value = _themeColours.Main }
                }
            };

        /// <summary>
        /// Sets single selection, with rows alternating between Background for even rows and
        /// MainContrast for uneven rows. Which row counts as even is decided by
        /// AlternativeListView.
        /// </summary>
        private Style GetAlternativeListViewStyle() =>
            new Style(typeof(AlternativeListView))
            {
                Setters =
                {
                    new Setter { Property = ListView.SelectionModeProperty, Value = ListViewSelectionMode.Single },
                    new Setter { Property = AlternativeListView.EvenColorProperty, Value = _themeColours.Background },
                    new Setter { Property = AlternativeListView.UnevenColorProperty, Value = _themeColours.MainContrast }
                }
            };

        /// <summary>
        /// The iOS toolbar picker gets two fonts: FontName takes the icon font and FontFamilyName
        /// takes the configured text font. InnerColor is Main.
        /// </summary>
        private Style GetToolbarPickerIOSStyle() =>
            new Style(typeof(ToolbarPickeriOS))
            {
                Setters =
                {
                    new Setter { Property = Picker.TextColorProperty, Value = _themeColours.InputText },
                    new Setter { Property = ToolbarPickeriOS.FontNameProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = ToolbarPickeriOS.FontFamilyNameProperty, Value = _fontFamilyName },
                    new Setter { Property = ToolbarPickeriOS.InnerColorProperty, Value = _themeColours.Main }
                }
            };

        /// <summary>
        /// Like GetPickerStyle, but for SingleLinePicker and with a fixed UnderlineLength of 100.
        /// </summary>
        private Style GetSingleLinePickerStyle() =>
            new Style(typeof(SingleLinePicker))
            {
                Setters =
                {
                    new Setter { Property = Picker.TextColorProperty, Value = _themeColours.InputText },
                    new Setter { Property = SingleLinePicker.FontNameProperty, Value = _fontFamilyName },
                    new Setter { Property = SingleLinePicker.UnderlineColorProperty, Value = _themeColours.Main },
                    new Setter { Property = SingleLinePicker.UnderlineLengthProperty, Value = 100 }
                }
            };

        /// <summary>
        /// The underline uses InputText, the same colour as the text, and DisabledColor is
        /// MainContrast.
        /// </summary>
        private Style GetManagerAppPickerStyle() =>
            new Style(typeof(ManagerAppCustomPicker))
            {
                Setters =
                {
                    new Setter { Property = Picker.TextColorProperty, Value = _themeColours.InputText },
                    new Setter { Property = ManagerAppCustomPicker.FontNameProperty, Value = _fontFamilyName },
                    new Setter { Property = ManagerAppCustomPicker.UnderlineColorProperty, Value = _themeColours.InputText },
                    new Setter { Property = ManagerAppCustomPicker.DisabledColorProperty, Value = _themeColours.MainContrast }
                }
            };

        /// <summary>
        /// Both colours are parsed with Color.FromHex, so MainContrast and Main must be hex strings
        /// such as "#FFFFFF". The text uses the configured font.
        /// </summary>
        private Style GetLoginButtonStyle() =>
            new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = Button.FontFamilyProperty, Value = _fontFamilyName }
                }
            };

        /// <summary>
        /// Row style for home-screen action items, chosen by the default language code and the
        /// button layout. With "en" the row is 250 wide, otherwise 350. For "en" a tablet gets a
        /// minimum height of 40 instead of a fixed height, while other languages always get a fixed
        /// 40.
        /// </summary>
        private Style GetActionItemLayoutStyle()
        {
            // String.Equals is ordinal and case-sensitive, so only exactly "en" takes this branch;
            // "EN" or "en-GB" get the wider row. DefaultLanguageCode must be non-null here. With
            // the Default layout the row gets HomeButtonsBackground and a left margin of 20. Any
            // other layout makes the row transparent with a left margin of 60; Thickness runs
            // left, top, right, bottom.
            if (_configurationManager.DefaultLanguageCode.Equals("en"))
            {
                // English skinny buttons
                return new Style(typeof(StackLayout))
                {
                    Setters =
                    {
                        new Setter { Property = VisualElement.BackgroundColorProperty, Value = (_config.HomeScreenButtonsLayout == HomeScreenButtonsLayout.Default) ? Color.FromHex(_themeColours.HomeButtonsBackground) : Color.Transparent },
                        new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                        new Setter { Property = Device.Idiom == TargetIdiom.Tablet ? VisualElement.MinimumHeightRequestProperty : VisualElement.HeightRequestProperty, Value = 40 },
                        new Setter { Property = VisualElement.WidthRequestProperty, Value = 250 },
                        new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                        new Setter { Property = View.MarginProperty, Value = (_config.HomeScreenButtonsLayout == HomeScreenButtonsLayout.Default) ? new Thickness(20, 0, 20, 5) : new Thickness(60, 0, 20, 5) }
                    }
                };
            }

            // Row for any language other than "en": fixed height 40 on every device, width 350,
            // and a left margin of 15 for layouts other than Default. Its background rule matches
            // the "en" branch and is the reverse of GetIconButtonStyle. So in the Default layout
            // the row is coloured and its buttons are transparent, and in other layouts the
            // buttons carry the colour.
            return new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = (_config.HomeScreenButtonsLayout == HomeScreenButtonsLayout.Default) ? Color.FromHex(_themeColours.HomeButtonsBackground) : Color.Transparent },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 40 },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 350 },
                    new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                    new Setter { Property = View.MarginProperty, Value = (_config.HomeScreenButtonsLayout == HomeScreenButtonsLayout.Default) ? new Thickness(20, 0, 20, 5) : new Thickness(15, 0, 20, 5) }
                }
            };
        }

        /// <summary>
        /// Page-level layout with the Background colour parsed from hex and padding of 20 on every
        /// side.
        /// </summary>
        private Style GetListPageStyle() =>
            new Style(typeof(Layout<View>))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Background) },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(20, 20, 20, 20) }
                }
            };

        /// <summary>
        /// Navigation bar layout filled with Main.
        /// </summary>
        private Style GetAbsoluteLayoutNavigationBarStyle() =>
            new Style(typeof(Layout<View>))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) }
                }
            };

        /// <summary>
        /// List cell layout that fills vertically, has padding of 5 on every side, is at least 40
        /// high, and uses the raw Background value.
        /// </summary>
        private Style GetListViewCellStyle() =>
            new Style(typeof(Layout<View>))
            {
                Setters =
                {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(5, 5, 5, 5) },
                    new Setter { Property = VisualElement.MinimumHeightRequestProperty, Value = 40}
                }
            };

        /// <summary>
        /// Plain layout with the Background colour. Unlike ListPageStyle, it adds no padding.
        /// </summary>
        private Style GetLayoutStyle() =>
            new Style(typeof(Layout<View>))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Background) }
                }
            };

        /// <summary>
        /// Targets only StackLayout, unlike the Layout&lt;View&gt; styles above, and uses Main as
        /// the background.
        /// </summary>
        private Style GetDarkLayoutStyle() =>
            new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) }
                }
            };

        /// <summary>
        /// Entry in the icon font at size 18 with a Main underline. No text or background colour is
        /// set.
        /// </summary>
        private Style GetCustomEntryIconStyle() =>
            new Style(typeof(CustomIconEntry))
            {
                Setters =
                {
                    new Setter { Property = Entry.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Entry.FontSizeProperty, Value = 18 },
                    new Setter { Property = CustomIconEntry.UnderlineColorProperty, Value = _themeColours.Main }
                }
            };

        /// <summary>
        /// RegLoginEntry uses the same base as GetEntryStyle and adds the control's
        /// MainContrastColor property set to MainContrast.
        /// </summary>
        private Style GetRegLoginEntryStyle() =>
            new Style(typeof(RegLoginEntry))
            {
                Setters =
                {
                    new Setter { Property = Entry.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Entry.FontSizeProperty, Value = 18 },
                    new Setter { Property = RegLoginEntry.UnderlineColorProperty, Value = _themeColours.Main },
                    new Setter { Property = RegLoginEntry.MainContrastColorProperty, Value = _themeColours.MainContrast },
                    new Setter { Property = Entry.TextColorProperty, Value = _themeColours.BackgroundContrast },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background }
                }
            };

        /// <summary>
        /// Has the same setters as GetEntryStyle but for CustomUnderlineEntry; the target type
        /// decides which controls can use it.
        /// </summary>
        private Style GetUnderlineEntryStyle() =>
            new Style(typeof(CustomUnderlineEntry))
            {
                Setters =
                {
                    new Setter { Property = Entry.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Entry.FontSizeProperty, Value = 18 },
                    new Setter { Property = CustomUnderlineEntry.UnderlineColorProperty, Value = _themeColours.Main },
                    new Setter { Property = Entry.TextColorProperty, Value = _themeColours.BackgroundContrast },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background }
                }
            };

        /// <summary>
        /// Base entry style: configured font at size 18, a Main underline, and BackgroundContrast
        /// text on Background.
        /// </summary>
        private Style GetEntryStyle() =>
            new Style(typeof(CustomEntry))
            {
                Setters =
                {
                    new Setter { Property = Entry.FontFamilyProperty, Value =_fontFamilyName },
                    new Setter { Property = Entry.FontSizeProperty, Value = 18 },
                    new Setter { Property = CustomEntry.UnderlineColorProperty, Value = _themeColours.Main },
                    new Setter { Property = Entry.TextColorProperty, Value =_themeColours.BackgroundContrast },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background }
                }
            };

        /// <summary>
        /// Default text label with the Main colour parsed from hex, the configured font, size 20,
        /// and text decorations explicitly set to None.
        /// </summary>
        private Style GetLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = Label.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 },
                    new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.None }
                }
            };

        /// <summary>
        /// Tag label with inverted colours: MainContrast text on a Main background.
        /// </summary>
        private Style GetTagLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = Label.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 }
                }
            };

        /// <summary>
        /// The home-screen label uses the dedicated HomeButtonsText colour instead of Main.
        /// </summary>
        private Style GetHomeScreenLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.HomeButtonsText) },
                    new Setter { Property = Label.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 }
                }
            };

        /// <summary>
        /// The bold label sets no colour, so its text colour comes from the label's own setting.
        /// </summary>
        private Style GetBoldLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 }
                }
            };

        /// <summary>
        /// Frame filled with Main.
        /// </summary>
        private Style GetFrameStyle() =>
            new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) }
                }
            };

        /// <summary>
        /// Main navigation page. Bar background is Main and bar text is MainContrast, both parsed
        /// with Color.FromHex. TitleFontName carries the configured text font, and FontName carries
        /// the icon font.
        /// </summary>
        private Style GetNavigationPageStyle() =>
            new Style(typeof(CustomNavigationPage))
            {
                Setters =
                {
                    new Setter { Property = CustomNavigationPage.TitleFontNameProperty, Value = _fontFamilyName },
                    new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = NavigationPage.BarTextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = CustomNavigationPage.FontNameProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = CustomNavigationPage.NavigationBarTitleColorProperty, Value = _themeColours.MainContrast }
                }
            };

        /// <summary>
        /// Only passes the configured font to CustomContentPage.
        /// </summary>
        private Style GetCustomContentPageStyle() =>
            new Style(typeof(CustomContentPage))
            {
                Setters =
                {
                    new Setter { Property = CustomContentPage.FontNameProperty, Value = _fontFamilyName }
                }
            };

        /// <summary>
        /// Stored under IconNoBorderButtonStyle: icon font at size 25, with MainContrast text on
        /// Main.
        /// </summary>
        private Style GetIconRoundButtonStyle() =>
            new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Button.FontSizeProperty, Value = 25 },
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) }
                }
            };

        /// <summary>
        /// Icon font at size 15 with no colours, so the colours come from the button itself.
        /// </summary>
        private Style GetTickCrossButtonStyle() =>
            new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Button.FontSizeProperty, Value = 15 }
                }
            };

        /// <summary>
        /// Home-screen icon button. On a phone it requests 40 by 40. On a tablet both of the first
        /// two setters target MinimumHeightRequest, so only a minimum height of 40 is set. The
        /// corner radius comes from GetBorderRadius; with Circle it is 20, which is half of the 40
        /// side.
        /// </summary>
        private Style GetIconButtonStyle()
        {
            var radius = GetBorderRadius();

            // The background is HomeButtonsBackground for any layout other than Default and
            // transparent for Default, the reverse of the action-item row. Border width is 0.
            return new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Device.Idiom == TargetIdiom.Tablet ? VisualElement.MinimumHeightRequestProperty : VisualElement.HeightRequestProperty, Value = 40 },
                    new Setter { Property = Device.Idiom == TargetIdiom.Tablet ? VisualElement.MinimumHeightRequestProperty : VisualElement.WidthRequestProperty, Value = 40 },
                    new Setter { Property = Button.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Button.FontSizeProperty, Value = 15 },
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromHex(_themeColours.HomeButtonsIcon) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = radius },
                    new Setter { Property = Button.BorderWidthProperty, Value = 0 },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = (_config.HomeScreenButtonsLayout != HomeScreenButtonsLayout.Default) ? Color.FromHex(_themeColours.HomeButtonsBackground) : Color.Transparent }
                }
            };
        }

        /// <summary>
        /// Icon font at size 20, with MainContrast text parsed from hex on the raw Main background.
        /// </summary>
        private Style GetDarkIconButtonStyle()
        {
            GetBorderRadius();

            return new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Button.FontSizeProperty, Value = 20 },
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Main }
                }
            };
        }

        /// <summary>
        /// Icon font at size 20 with zero margin, Main glyphs, and a Background fill parsed from
        /// hex.
        /// </summary>
        private Style GetLightIconButtonStyle() =>
            new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Button.FontSizeProperty, Value = 20 },
                    new Setter { Property = View.MarginProperty, Value = 0 },
                    new Setter { Property = Button.TextColorProperty, Value = _themeColours.Main },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Background) }
                }
            };

        /// <summary>
        /// Text counterpart of the light icon button: configured font, Main text, transparent
        /// background and zero margin.
        /// </summary>
        private Style GetLightButtonStyle() =>
            new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Button.FontSizeProperty, Value = 20 },
                    new Setter { Property = View.MarginProperty, Value = 0 },
                    new Setter { Property = Button.TextColorProperty, Value = _themeColours.Main },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                }
            };

        /// <summary>
        /// Maps the home-screen button layout to a corner radius. RoundedCorner gives 10, Circle
        /// gives 20, and Default or any other value falls through to 0.
        /// </summary>
        private int GetBorderRadius()
        {
            switch (_config.HomeScreenButtonsLayout)
            {
                case HomeScreenButtonsLayout.Default:
                {
                    // Default leaves the switch, so the method returns 0 from the line after it.
                    break;
                }
                case HomeScreenButtonsLayout.RoundedCorner:
                {
                    return 10;
                }
                case HomeScreenButtonsLayout.Circle:
                {
                    return 20;
                }
            }

            return 0;
        }

        /// <summary>
        /// Large login icon in the icon font at size 50, with Main text parsed from hex on the raw
        /// Background value.
        /// </summary>
        private Style GetCustomLoginIconLabelStyle() =>
            new Style(typeof(CustomLoginIconLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Label.FontSizeProperty, Value = 50 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background }
                }
            };

        /// <summary>
        /// Icon label in MainContrast at size 20, with no background set.
        /// </summary>
        private Style GetIconLabelStyle() =>
            new Style(typeof(CustomIconLabel))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) }
                }
            };

        /// <summary>
        /// This and the next two Label styles share the icon font at size 20 and differ only in
        /// colours: BackgroundContrast on Background here, Main on transparent next, then Main on
        /// MainContrast.
        /// </summary>
        private Style GetCustomDarkIconLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.BackgroundContrast) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.Background }
                }
            };

        /// <summary>
        /// Main glyphs on a transparent background.
        /// </summary>
        private Style GetCustomTransparentDarkIconLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                }
            };

        /// <summary>
        /// Main glyphs on a MainContrast background.
        /// </summary>
        private Style GetDarkIconLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.Main) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = _themeColours.MainContrast }
                }
            };

        /// <summary>
        /// Icon font on a transparent background; size and colour come from the label itself.
        /// </summary>
        private Style GetTransparentIconLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = FontsManager.Instance.FontsDictionary["InnoIcons"] },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                }
            };

        /// <summary>
        /// The on colour is Main, set both through Switch.OnColor and the control's own
        /// SwitchOnColor. The thumb is Main, and the off colour is Color.Default.
        /// </summary>
        private Style GetCustomSwitchLayoutStyle() =>
            new Style(typeof(CustomSwitch))
            {
                Setters =
                {
                    new Setter { Property = Switch.OnColorProperty, Value = _themeColours.Main },
                    new Setter { Property =  CustomSwitch.SwitchOnColorProperty, Value = _themeColours.Main },
                    new Setter { Property = CustomSwitch.SwitchOffColorProperty, Value = Color.Default},
                    new Setter { Property = CustomSwitch.SwitchThumbColorProperty, Value = _themeColours.Main }
                }
            };

        /// <summary>
        /// Bottom bar StackLayout filled with Main.
        /// </summary>
        private Style GetBottomBarLayoutStyle() =>
            new Style(typeof(StackLayout))
            {
                Setters =
                {
                   new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) }
                }
            };

        /// <summary>
        /// Grid style with a Main background parsed from hex.
        /// </summary>
        private Style GetCustomGridDarkStyle() =>
            new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Main) }
                }
            };

        /// <summary>
        /// Content text in BackgroundContrast at size 20 in the configured font.
        /// </summary>
        private Style GetCustomContentLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.BackgroundContrast) },
                    new Setter { Property = Label.FontSizeProperty, Value = 20 },
                    new Setter { Property = Label.FontFamilyProperty, Value = _fontFamilyName }
                }
            };

        /// <summary>
        /// MainContrast text in the configured font. No size is set, so the label's own size
        /// applies.
        /// </summary>
        private Style GetCustomLightLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = Label.FontFamilyProperty, Value = _fontFamilyName }
                }
            };

        /// <summary>
        /// Section label in MainContrast at size 15 in the configured font.
        /// </summary>
        private Style GetCustomSectionLabelStyle() =>
            new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(_themeColours.MainContrast) },
                    new Setter { Property = Label.FontFamilyProperty, Value = _fontFamilyName },
                    new Setter { Property = Label.FontSizeProperty, Value = 15 }
                }
            };

        /// <summary>
        /// BoxView whose Color is BackgroundContrast over a Background fill, both parsed from hex.
        /// </summary>
        private Style GetCustomLightBoxViewStyle() =>
            new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter { Property = BoxView.ColorProperty, Value = Color.FromHex(_themeColours.BackgroundContrast) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(_themeColours.Background) }
                }
            };
    }
}

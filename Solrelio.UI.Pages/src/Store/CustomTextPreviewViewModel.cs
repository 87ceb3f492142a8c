/*
 * Holds the custom-text preview state for one font family: the preview text and the typography
 * parameters chosen through option sections. PopulateViewModel resets the parameters, empties the
 * sections and stylistic sets, and then builds the sections for the given family. Each option gets
 * a predicate over the family's supported values and a callback. The callbacks write the choice
 * into ParameterFontCase, ParameterFontFigure or one of the two HashSets, which other code reads.
 * Case and figure keep a single value each, while typographies and stylistic sets collect every
 * checked value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Wpf;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.Data.Common.Models.Common;
using Belvodex.Gettext.Utilities;

namespace Solrelio.UI.Pages.Store
{
    public sealed class CustomTextPreviewViewModel : AbstractViewModel
    {
        private string _text;
        private bool _isProcessing;

        public ObservableCollection<CustomPreviewOptionSectionViewModel> OptionSections { get; } = new ObservableCollection<CustomPreviewOptionSectionViewModel>();

        /// <summary>
        /// Setting Text raises change notices for both Text and IsTextEntered, because
        /// IsTextEntered is computed from the same field and has no setter of its own to raise one.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaiseNotifyPropertyChanged(nameof(Text));
                RaiseNotifyPropertyChanged(nameof(IsTextEntered));
            }
        }

        /// <summary>
        /// Whitespace-only text counts as entered; only null and "" give false.
        /// </summary>
        public bool IsTextEntered
        {
            get { return !string.IsNullOrEmpty(_text); }
        }

        /// <summary>
        /// Receives values from two sections: the Numbers section's Slashed Zero ("12") and the
        /// Advanced Typography options ("4" to "11"). One set therefore holds the checked features
        /// of both sections.
        /// </summary>
        public HashSet<string> ParameterFontTypographies { get; } = new HashSet<string>();
        public string ParameterFontFigure { get; internal set; }
        public string ParameterFontCase { get; internal set; }
        public HashSet<string> ParameterFontStylisticSets { get; } = new HashSet<string>();

        public bool IsProcessing
        {
            get
            {
                return _isProcessing;
            }
            set
            {
                _isProcessing = value;
                RaiseNotifyPropertyChanged(nameof(IsProcessing));
            }
        }

        internal CustomTextPreviewViewModel() { }

        #region Methods

        /// <summary>
        /// Text keeps its current value unless that value is null, in which case the default is
        /// used; isResetCustomText forces null. For example, Text null with default "Abc" gives
        /// "Abc", Text "Hi" stays "Hi", and isResetCustomText true gives null whatever the default.
        /// Stylistic sets are not touched here.
        /// </summary>
        internal void ResetParameters(string defaultCustomText = null, bool isResetCustomText = false)
        {
            Text = isResetCustomText ? null : Text ?? defaultCustomText;
            ParameterFontTypographies.Clear();
            ParameterFontFigure = null;
            ParameterFontCase = null;
        }

        /// <summary>
        /// The order matters: parameters and sections are emptied before InitializeOptionsSections
        /// adds the new family's sections, so OptionSections never mixes two families.
        /// </summary>
        internal void PopulateViewModel(FontFamilyDataObject fontFamily, string defaultCustomText = null)
        {
            ResetParameters(defaultCustomText);
            OptionSections.Clear();
            // The new sets start unchecked, so none of the previous family's stay chosen.
            ParameterFontStylisticSets.Clear();

            InitializeOptionsSections(fontFamily);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds sections in a fixed order: Case, Numbers and Advanced Typography, then Stylistic
        /// Sets only when the family lists at least one set. Each availability lambda captures
        /// fontFamily and checks the option's value against the matching list, and a null list
        /// makes that option report false.
        /// </summary>
        private void InitializeOptionsSections(FontFamilyDataObject fontFamily)
        {
            /**********************
             * Case Section
             **********************/
            {
                var optionSection = new CustomPreviewOptionSectionViewModel("case", @"Case"._(), true);

                // The Default option carries a null value, so when it is checked,
                // UpdateFontCaseParameter sets ParameterFontCase back to null.
                optionSection.AddOption(new CustomPreviewOptionViewModel(null, @"Default"._(), false, true, true, null, UpdateFontCaseParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("1", @"All Caps"._(), false, false, false, (value) => fontFamily.FontCases?.Contains(value) ?? false, UpdateFontCaseParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("2", @"Small Caps"._(), false, false, false, (value) => fontFamily.FontCases?.Contains(value) ?? false, UpdateFontCaseParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("3", @"All Small Caps"._(), false, false, false, (value) => fontFamily.FontCases?.Contains(value) ?? false, UpdateFontCaseParameter));

                OptionSections.Add(optionSection);
            }

            /***************************
             * Number Forms
             ***************************/
            {
                var optionSection = new CustomPreviewOptionSectionViewModel("numbers", @"Numbers"._(), false);

                optionSection.AddOption(new CustomPreviewOptionViewModel(null, @"Default"._(), false, true, true, null, UpdateFontFigureParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("1", @"Proportional Lining"._(), false, false, false, (value) => fontFamily.FontFigures?.Contains(value) ?? false, UpdateFontFigureParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("2", @"Proportional Old-Style"._(), false, false, false, (value) => fontFamily.FontFigures?.Contains(value) ?? false, UpdateFontFigureParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("3", @"Tabular Lining"._(), false, false, false, (value) => fontFamily.FontFigures?.Contains(value) ?? false, UpdateFontFigureParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("4", @"Tabular Old-Style"._(), false, false, false, (value) => fontFamily.FontFigures?.Contains(value) ?? false, UpdateFontFigureParameter));
                // Slashed Zero sits in the Numbers section but is checked against FontTypographies
                // and reported through UpdateFontTypographiesParameter, not through the figure
                // list.
                optionSection.AddOption(new CustomPreviewOptionViewModel("12", @"Slashed Zero"._(), true, false, false, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));

                OptionSections.Add(optionSection);
            }

            /****************************
             * Advanced Typography
             ****************************/
            {
                var optionSection = new CustomPreviewOptionSectionViewModel("advancedTypography", @"Advanced Typography"._(), false);

                optionSection.AddOption(new CustomPreviewOptionViewModel("4", @"Standard Ligatures"._(), true, true, true, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("5", @"Contextual Alternates"._(), true, false, false, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("6", @"Discretionary Ligatures"._(), true, false, false, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("7", @"Swash"._(), true, false, false, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("9", @"Fractions"._(), true, false, false, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("10", @"Subscript"._(), true, false, false, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));
                optionSection.AddOption(new CustomPreviewOptionViewModel("11", @"Superscript"._(), true, false, false, (value) => fontFamily.FontTypographies?.Contains(value) ?? false, UpdateFontTypographiesParameter));

                OptionSections.Add(optionSection);
            }

            /****************************
             * Stylistic Sets
             ****************************/

            if (fontFamily.FontStylisticSets != null && fontFamily.FontStylisticSets.Count > 0)
            {
                var optionSection = new CustomPreviewOptionSectionViewModel("stylisticSets", @"Stylistic Sets"._(), false);

                foreach (FontStylisticSet option in fontFamily.FontStylisticSets)
                {
                    // Stylistic set options take the set's own Id and Name from the family and
                    // pass no availability predicate.
                    optionSection.AddOption(new CustomPreviewOptionViewModel(option.Id, option.Name, true, false, true, null, UpdateFontStylisticSetsParameter));
                }

                OptionSections.Add(optionSection);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only a check changes the value and an uncheck is ignored. The field changes when some
        /// option reports being checked, and the Default option writes null.
        /// </summary>
        internal void UpdateFontCaseParameter(string value, bool isChecked)
        {
            if (isChecked)
            {
                ParameterFontCase = value;
            }
        }

        /// <summary>
        /// Adding a value that is already present, or removing one that is missing, leaves the
        /// HashSet unchanged, so repeated check or uncheck callbacks have no extra effect.
        /// </summary>
        internal void UpdateFontTypographiesParameter(string value, bool isChecked)
        {
            if (isChecked)
            {
                ParameterFontTypographies.Add(value);
            }
            else
            {
                ParameterFontTypographies.Remove(value);
            }
        }

        /// <summary>
        /// Follows the same single-value rule as UpdateFontCaseParameter: unchecks are ignored, and
        /// the Numbers Default option writes null.
        /// </summary>
        internal void UpdateFontFigureParameter(string value, bool isChecked)
        {
            if (isChecked)
            {
                ParameterFontFigure = value;
            }
        }

        /// <summary>
        /// Mirrors UpdateFontTypographiesParameter for ParameterFontStylisticSets; that set is
        /// emptied only by PopulateViewModel.
        /// </summary>
        internal void UpdateFontStylisticSetsParameter(string value, bool isChecked)
        {
            if (isChecked)
            {
                ParameterFontStylisticSets.Add(value);
            }
            else
            {
                ParameterFontStylisticSets.Remove(value);
            }
        }

        #endregion
    }
}

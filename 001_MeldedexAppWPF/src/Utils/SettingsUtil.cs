/*
 * Holds string constants for temperature units, pressure unit sets and UI language culture names.
 * The class has no logic.
 */
namespace Meldedex.App.WPF.Utils
{
    public class SettingsUtil
    {
        public const string TEMPERATURE_CODE_FAHRENHEIT = "FAHRENHEIT";
        public const string TEMPERATURE_CODE_CELSIUS = "CELSIUS";
        public const string PRESSURE_CODE_SI = "SI";
        public const string PRESSURE_CODE_SIH = "SIH";
        public const string PRESSURE_CODE_METRIC = "METRIC";


        /// <summary>
        /// Language codes are .NET culture names in language-region form. French uses the Belgian
        /// region.
        /// </summary>
        public const string LANGUAGE_GERMAN_CODE = "de-DE";
        public const string LANGUAGE_UK_ENGLISH_CODE = "en-GB";
        public const string LANGUAGE_US_ENGLISH_CODE = "en-US";
        public const string LANGUAGE_ITALIAN_CODE = "it-IT";
        public const string LANGUAGE_FRENCH_CODE = "fr-BE";
        public const string LANGUAGE_SPANISH_CODE = "es-ES";
        public const string LANGUAGE_DUTCH_CODE = "nl-NL";
        public const string LANGUAGE_POLISH_CODE = "pl-PL";
    }
}

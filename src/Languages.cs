/*
 * Translates short language codes into .NET culture names and into the service's
 * ClientLanguageType values. Both lookups are case-sensitive dictionary reads that fall back to
 * the EN entry for an unknown code. An unrecognized code therefore yields en-US and English rather
 * than an error, while a null code makes ContainsKey throw ArgumentNullException.
 */
using System.Collections.Generic;
using BackupAgent.WebService.BAService;

namespace BackupAgent.Utils
{
    public static class Languages
    {
        /// <summary>
        /// Must remain a key in both tables. Each lookup reads this entry before checking the
        /// requested code, so removing it makes every call throw KeyNotFoundException.
        /// </summary>
        public const string DefaultLanguage = "EN";

        /// <summary>
        /// Codes need not match culture names: UK maps to en-GB, EN to en-US, DK to da-DK, JA to
        /// ja-JP, and PTBR is four letters. Keys use the default case-sensitive comparer, so en or
        /// Uk are not found and fall back to en-US.
        /// </summary>
        private static IDictionary<string, string> language2CultureInfoDictionary = new Dictionary<string, string>{ { "NL", "nl-NL" }, 
                                                                                                                     { "ES", "es-ES" }, 
                                                                                                                     { "FR", "fr-FR" }, 
                                                                                                                     { "DE", "de-DE" }, 
                                                                                                                     { "IT", "it-IT" }, 
                                                                                                                     { "PL", "pl-PL" },
                                                                                                                     { "UK", "en-GB" },
                                                                                                                     { "EN", "en-US" },
                                                                                                                     { "DK", "da-DK" },
                                                                                                                     { "PT", "pt-PT" },
                                                                                                                     { "RO", "ro-RO" },
                                                                                                                     { "RU", "ru-RU" },
                                                                                                                     { "TR", "tr-TR" },
                                                                                                                     { "JA", "ja-JP" },
                                                                                                                     { "PTBR", "pt-BR" },
            { "VI", "vi-VN" }
                                                                                                                     };

        /// <summary>
        /// PL, DK, PT, RO, RU and TR map to English here, so for them the two tables differ: PL
        /// gives culture pl-PL but client type English. A new code has to be added to both tables
        /// for both lookups to know it.
        /// </summary>
        private static IDictionary<string, ClientLanguageType> language2ClientLanguageTypeDictionary = new Dictionary<string, ClientLanguageType> { { "NL", ClientLanguageType.Dutch }, 
                                                                                                                                                    { "ES", ClientLanguageType.Spanish }, 
                                                                                                                                                    { "FR", ClientLanguageType.French }, 
                                                                                                                                                    { "DE", ClientLanguageType.German }, 
                                                                                                                                                    { "IT", ClientLanguageType.Italian }, 
                                                                                                                                                    { "PL", ClientLanguageType.English },
                                                                                                                                                    { "UK", ClientLanguageType.UKEnglish },
                                                                                                                                                    { "EN", ClientLanguageType.English },
                                                                                                                                                    { "DK", ClientLanguageType.English },
                                                                                                                                                    { "PT", ClientLanguageType.English },
                                                                                                                                                    { "RO", ClientLanguageType.English },
                                                                                                                                                    { "RU", ClientLanguageType.English },
                                                                                                                                                    { "TR", ClientLanguageType.English },
                                                                                                                                                    { "JA", ClientLanguageType.Japanese },
                                                                                                                                                    { "PTBR", ClientLanguageType.PortugueseBR },
                                                                                                                                                    { "VI", ClientLanguageType.Vietnamese }
                                                                                                                                                    };


        /// <summary>
        /// Starts from the default and overwrites it when the code is known: FR gives fr-FR, and XX
        /// gives en-US.
        /// </summary>
        public static string GetCultureInfo(string language)
        {
            string cultureInfoName = language2CultureInfoDictionary[DefaultLanguage];

            if (language2CultureInfoDictionary.ContainsKey(language))
            {
                cultureInfoName = language2CultureInfoDictionary[language];
            }

            return cultureInfoName;
        }

        /// <summary>
        /// Same fallback as GetCultureInfo. VI gives Vietnamese, RU gives English through its own
        /// entry, and XX gives English through the EN default.
        /// </summary>
        public static ClientLanguageType GetClientLanguageType(string language)
        {
            ClientLanguageType clientLanguageType = language2ClientLanguageTypeDictionary[DefaultLanguage];
            
            if (language2ClientLanguageTypeDictionary.ContainsKey(language))
            {
                clientLanguageType = language2ClientLanguageTypeDictionary[language];
            }

            return clientLanguageType;
        }
    }
}

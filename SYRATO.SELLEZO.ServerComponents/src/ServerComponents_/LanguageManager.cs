/*
 * Provides the list of supported languages, the default languages and which languages are switched
 * on for translation. The supported and default language lists come from the "Languages" common
 * configuration of an IPCSv2Client and are cached for one hour under a lock. If they cannot be
 * read, a fixed German-only configuration is returned instead. The active translation languages
 * come from a query on every call and are changed through a command, so they never go stale with
 * the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System;
using System.Diagnostics;
using Common.Logging;
using MoreLinq;
using ILog = Common.Logging.ILog;
using LogManager = Common.Logging.LogManager;

namespace SYRATO.SELLEZO.ServerComponents_
{
    public class LanguageManager : ILanguageManager
    {
        private readonly IPCSv2Client _pcSv2Client;
        private LanguageInfo _languageConfigCache;
        private readonly IQueryProcessor _queryProcessor;
        private readonly ICommandProcessor _commandProcessor;
        private readonly object _languageConfigsLock = new object();
        private const string SellezoServerServiceName = "KSRSMCServer";
        private readonly ILog _log = LogManager.GetLogger<LanguageManager>();
        /// <summary>
        /// DateTime.MinValue makes the first call to GetLanguageInfo always fetch, because the
        /// difference from now is far above one hour.
        /// </summary>
        private DateTime _lastLanguageConfigCacheUpdate = DateTime.MinValue;

        public LanguageManager(IPCSv2Client pcSv2Client, IQueryProcessor queryProcessor, ICommandProcessor commandProcessor)
        {
            _pcSv2Client = pcSv2Client;
            _queryProcessor = queryProcessor;
            _commandProcessor = commandProcessor;
        }

        private LanguageInfo GetLanguageInfo()
        {
            try
            {
                lock (_languageConfigsLock)
                {
                    // Example: data fetched at 10:00 is returned until 10:59:59; a call at 11:00
                    // fetches again.
                    if (DateTime.Now - _lastLanguageConfigCacheUpdate < TimeSpan.FromHours(1))
                    {
                        return _languageConfigCache;
                    }

                    _log.Trace(m => m("LanguageInfos werden vom ProductsConfigService abgerufen."));

                    var commonConfigs = _pcSv2Client.GetCommonConfigurations();
                    var languageInfoJson = commonConfigs.FirstOrDefault(x => x.Name == "Languages")?.Config;
                    if (languageInfoJson == null)
                    {
                        throw new Exception("Could not get 'Languages' ConfigSection from PCSv2");
                    }

                    var languageConfig = JsonConvert.DeserializeObject<LanguageInfo>(languageInfoJson);
                    // Both lists are required by GetDefaultLanguages and
                    // GetLanguagesWithActiveFlag, so a configuration lacking either is logged in
                    // full and treated as a failure.
                    if (languageConfig.AllSupportedLanguages == null || languageConfig.LanguageCodesOfDefaultLanguages == null)
                    {
                        _log.Trace(m => m("Content of {0}:{1}{2}", nameof(languageInfoJson), Environment.NewLine, languageInfoJson));
                        throw new Exception("Error while deserializing languageInfoJson");
                    }

                    _languageConfigCache = languageConfig;
                    _lastLanguageConfigCacheUpdate = DateTime.Now;
                    return languageConfig;
                }               
            }
            catch (OutOfMemoryException ex)
            {
                _log.Fatal(m => m("Fehler bei GetLanguageInfo, OutOfMemoryException"), ex);

                string cmdLine = "/C net stop \"KSRSMCServer\"&net start \"KSRSMCServer\"";
                // Starts a separate command shell that stops and restarts the KSRSMCServer
                // service; this method returns null without waiting for it.
                Process.Start("CMD.exe", cmdLine);

                return null;
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
                
                // fall back with hardcoded config
                return CreateFallbackLanguageInfo();
            }
        }

        public IReadOnlyList<Language> GetDefaultLanguages()
        {
            var cfg = GetLanguageInfo();
            // Inner join on the language code: results keep the order of AllSupportedLanguages,
            // and codes absent from it are dropped. Example: supported de, en, fr with defaults
            // ["en", "de"] gives de, en.
            return cfg.AllSupportedLanguages.Join(cfg.LanguageCodesOfDefaultLanguages,
                x => x.Shortcut, y => y,
                (x, y) => x)
                .ToArray();
        }

        public IReadOnlyList<LanguageWithActiveFlag> GetLanguagesWithActiveFlag()
        {
            var languageCfg = GetLanguageInfo();
            var activeLanguages = GetActiveLanguagesForTranslation();

            // MoreLinq LeftJoin keeps every supported language, marking it active when its code
            // appears among the active translation languages. Active codes that are not supported
            // vanish, and a code listed twice yields that language twice.
            return languageCfg.AllSupportedLanguages
                .LeftJoin(activeLanguages.Select(x => x.LanguageCode),
                    x => x.Shortcut, y => y,
                    x => new LanguageWithActiveFlag { Language = x, IsActive = false },
                    (x, y) => new LanguageWithActiveFlag { Language = x, IsActive = true })
                    .OrderBy( x => x.Language.Name)
                .ToArray();
        }

        public void UpdateLanguagesForTranslation(IReadOnlyList<LanguageForTranslation> languages)
        {
            // Only the stored translation languages change; the cached language configuration is
            // left as is and needs no refresh.
            _commandProcessor.Process(new AddOrUpdateLanguagesForTranslationCommand(languages));
        }

        public IReadOnlyList<Language> GetActiveLanguages()
        {
            // Because it filters GetLanguagesWithActiveFlag, the result holds only supported
            // languages, sorted by name.
            var activeLanguages = GetLanguagesWithActiveFlag().Where(x => x.IsActive).Select(x => x.Language).ToArray();
            return activeLanguages;
        }

        #region helper

        private IReadOnlyList<LanguageForTranslation> GetActiveLanguagesForTranslation()
        {
            return _queryProcessor.Process(new GetActiveLanguagesForTranslationQuery());
        }

        private LanguageInfo CreateFallbackLanguageInfo()
        {
            // Inline SVG icon for the single fallback language, so the fallback needs no remote
            // data.
            var deIcon = @"<svg xmlns=""http://www.w3.org/2000/svg"" width=""640"" height=""480""><path fill=""#ffce00"" d=""M0 320h640v160H0z""/><path d=""M0 0h640v160H0z""/><path fill=""#d00"" d=""M0 160h640v160H0z""/></svg>";
            return new LanguageInfo
            {
                AllSupportedLanguages = new List<Language>
                {
                    new Language
                    {
                        Shortcut = "de", Name = "Deutsch", NativeName = "Deutsch", Direction = "ltr", SvgIcon = deIcon
                    }
                },
                LanguageCodesOfDefaultLanguages = new List<string>{"de"}
            };
        }

        #endregion
    }
}

/*
 * Holds the app's JSON settings behind a lazily created shared instance. Creating the instance
 * loads the prod settings file, parses it into a JObject and builds AzureB2CConfigurations from
 * the "azureB2CConfig" string inside it. LoadConfig can be called again later to switch files, and
 * it replaces both the parsed settings and the B2C configuration. The typed getters read straight
 * from the parsed settings, so they reflect whichever file was loaded last.
 */
using System;
using Newtonsoft.Json.Linq;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Extensions;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Configurations
{
    public class AppConfigurations
    {
        JObject _settings;

        //B2C Configs for the app.
        public AzureB2CConfigurations AzureB2CConfigurations { get; private set; }

        private static AppConfigurations _instance;

        public static AppConfigurations Instance()
        {
            // If the constructor throws while loading, the assignment never happens and _instance
            // stays null, so the next call tries the load again.
            if (_instance == null)
            {
                _instance = new AppConfigurations();
            }
            return _instance;
        }

        string settingsFileName = "config.json";

        public AppConfigurations()
        {
            LoadConfig(AppConfigurationType.Prod);
        }

        /// <summary>
        /// Loads the configuration JSON for the given configuration type and populates the settings
        /// </summary>
        public void LoadConfig(AppConfigurationType config)
        {
            // An enum value with no case here keeps the previous file name. Dev maps to
            // "config.json", the same name the field starts with.
            switch (config)
            {
                case AppConfigurationType.QA:
                    settingsFileName = "config.qa.json";
                    break;
                case AppConfigurationType.Dev:
                    settingsFileName = "config.json";
                    break;
                case AppConfigurationType.Debug:
                    settingsFileName = "config.debug.json";
                    break;
                case AppConfigurationType.Prod:
                    settingsFileName = "config.prod.json";
                    break;
                case AppConfigurationType.RELEASE_SL:
                    settingsFileName = "config_sl.prod.json";
                    break;
                case AppConfigurationType.UAT:
                    settingsFileName = "config.uat.json";
                    break;
            }

            try
            {
                // _settings is replaced before the B2C section is parsed, so a failure on the next
                // line leaves the new settings in place with the old B2C configuration.
                _settings = JsonToTypeHelper<JObject>.GetTypeFromJson(settingsFileName);
                AzureB2CConfigurations = new AzureB2CConfigurations(GetValue("azureB2CConfig"));
            }
            catch (Exception)
            {
                System.Console.WriteLine($"Error loading prroject config...");
                // The error is only written to the console and then rethrown, so callers,
                // including the constructor, still see the original exception.
                throw;
            }
        }

        /// <summary>
        /// Returns the string value for a given key
        /// </summary>
        public string GetValue(string key)
        {
            return _settings.GetString(key);
        }

        /// <summary>
        /// Returns the int value for a given key
        /// </summary>
        public int GetInt(string key)
        {
            return _settings.GetInt(key);
        }

        /// <summary>
        /// Returns the bool value for a given key
        /// </summary>
        public bool GetBool(string key)
        {
            return _settings.GetBool(key);
        }

    }
}

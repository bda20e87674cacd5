using System;
using System.Windows;

namespace Evritra.Messaging.Desktop.Ui.Utilities
{
    /// <summary>Adds the high-contrast theme dictionary to the app's resources while the system shows high contrast.</summary>
    public class HighContrastThemeAgent
    {
        private static readonly HighContrastThemeAgent _instance = new HighContrastThemeAgent();
        private static Uri _dictionaryUri;
        private ResourceDictionary _applied;

        public static HighContrastThemeAgent GetInstance()
        {
            return _instance;
        }

        public static void SetHighContrastDictionary(Uri dictionaryUri)
        {
            _dictionaryUri = dictionaryUri;
        }

        /// <summary>Adds or removes the dictionary as the system's high-contrast setting asks; reload takes an applied one out and in again.</summary>
        public void ApplyHighContrastThemeIfNecessary(bool reload)
        {
            var resources = Application.Current?.Resources;
            if (resources == null || _dictionaryUri == null)
                return;
            if (_applied != null && (reload || !SystemParameters.HighContrast))
            {
                resources.MergedDictionaries.Remove(_applied);
                _applied = null;
            }
            if (_applied == null && SystemParameters.HighContrast)
            {
                _applied = new ResourceDictionary { Source = _dictionaryUri };
                resources.MergedDictionaries.Add(_applied);
            }
        }
    }
}

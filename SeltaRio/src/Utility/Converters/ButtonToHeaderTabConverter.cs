/*
 * Maps the currently selected main menu tab to the button Style for the header. The constructor
 * loads one shared resource dictionary and caches a Style per tab, so Convert only picks a cached
 * object. Every binding that uses one converter instance therefore gets the same Style instances.
 * ConvertBack throws, so the converter suits only one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Converters
{
    /// <summary>
    /// ButtonToHeaderTabConverter
    /// </summary>
    public class ButtonToHeaderTabConverter : IValueConverter
    {
        /// <summary>
        /// Holds the loaded ButtonTabStyles dictionary that every Style field below is read from.
        /// </summary>
        private ResourceDictionary _resDict;

        /// <summary>
        /// Fallback Style returned for any tab value without its own case in Convert.
        /// </summary>
        private Style _mainMenuNotSelectedTabStyle;
        private Style _mainMenuCollectionTabStyle;
        private Style _mainMenuUploadSiokitTabStyle;
        private Style _mainMenuUploadSoftwareUpdateTabStyle;
        private Style _mainMenuHelpTabStyle;
        private Style _mainMenuAboutTabStyle;
        private Style _mainMenuWebPortalTabStyle;
        
        /// <summary>
        /// ctor
        /// </summary>
        public ButtonToHeaderTabConverter()
        {
            _resDict = new ResourceDictionary();
            // Setting Source loads the XAML from the application assembly by component path, and
            // the lookups below depend on that load having happened first.
            _resDict.Source = new Uri("/SeltaRio;component/ResourceDictionaries/Global/ButtonTabStyles.xaml", UriKind.RelativeOrAbsolute);
            _mainMenuNotSelectedTabStyle = _resDict["Main_Menu_Not_Selected_Tab_Button"] as Style;

            // The Collection tab uses the entry keyed Main_Menu_Home_Tab_Button, so renaming that
            // key changes this tab and not a tab named Home.
            _mainMenuCollectionTabStyle = _resDict["Main_Menu_Home_Tab_Button"] as Style;
            _mainMenuUploadSiokitTabStyle = _resDict["Main_Menu_UploadSiokit_Tab_Button"] as Style;
            _mainMenuUploadSoftwareUpdateTabStyle = _resDict["Main_Menu_SoftwareUpdate_Tab_Button"] as Style;
            _mainMenuHelpTabStyle = _resDict["Main_Menu_Help_Tab_Button"] as Style; ;
            _mainMenuAboutTabStyle = _resDict["Main_Menu_About_Tab_Button"] as Style;
            _mainMenuWebPortalTabStyle = _resDict["Main_Menu_WebPortal_Tab_Button"] as Style;
        }

        /// <summary>
        /// Convert
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so it must be a MainMenuButtonTab; null or another
            // type throws instead of falling back to the default style.
            var buttonTab = (MainMenuButtonTab)value;

            switch (buttonTab)
            {
                case MainMenuButtonTab.Collection:
                    return _mainMenuCollectionTabStyle;
                case MainMenuButtonTab.UploadSiokit:
                    return _mainMenuUploadSiokitTabStyle;
                case MainMenuButtonTab.SoftwareUpdate:
                    return _mainMenuUploadSoftwareUpdateTabStyle;
                case MainMenuButtonTab.Help:
                    return _mainMenuHelpTabStyle;
                case MainMenuButtonTab.About:
                    return _mainMenuAboutTabStyle;
                case MainMenuButtonTab.LaunchWebPortal:
                    return _mainMenuWebPortalTabStyle;
                default:
                    // Any enum member not listed above, including ones added later, shows the
                    // not-selected style.
                    return _mainMenuNotSelectedTabStyle;
            }
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is unsupported, so the bound property must not be written from the
            // target.
            throw new NotImplementedException();
        }



    }
}

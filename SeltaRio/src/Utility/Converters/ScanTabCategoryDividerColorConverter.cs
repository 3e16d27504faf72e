/*
 * Styles the divider labels between scan category tabs so that the two dividers around the
 * selected category take its colour. Each divider control passes its own name as the converter
 * parameter, and the bound value is the selected category. The constructor loads ButtonTabStyles
 * once and caches the Styles. GetStyle decides per divider name whether it borders the selected
 * tab.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Converters
{

    /// <summary>
    /// ScanTabCategoryDividerColorConverter
    /// </summary>
    public class ScanTabCategoryDividerColorConverter : IValueConverter
    {

        private ResourceDictionary _resDict;

        private Style _notSelected;
        private Style _serverAndVirtSelected;
        private Style _fileSelected;
        private Style _storageSelected;
        private Style _dataProtectionSelected;
        private Style _workloadsSelected;

        private CollectionCategoryHelper CollectionCategoryInstance
        {
            get { return SingeltonBase<CollectionCategoryHelper>.Instance; }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ScanTabCategoryDividerColorConverter"/> class.
        /// </summary>
        public ScanTabCategoryDividerColorConverter()
        {
            _resDict = new ResourceDictionary();
            _resDict.Source = new Uri("/SeltaRio;component/ResourceDictionaries/Global/ButtonTabStyles.xaml", UriKind.RelativeOrAbsolute);
            
            _notSelected = _resDict["Label_Scan_Tab_Category_Divider_Not_Selected"] as Style;
            _serverAndVirtSelected = _resDict["Label_Scan_Tab_Category_Divider_ServerAndVirt_Selected"] as Style;
            _fileSelected = _resDict["Label_Scan_Tab_Category_Divider_File_Selected"] as Style;
            _storageSelected = _resDict["Label_Scan_Tab_Category_Divider_Storage_Selected"] as Style;
            _dataProtectionSelected = _resDict["Label_Scan_Tab_Category_Divider_DataProtection_Selected"] as Style;
            _workloadsSelected = _resDict["Label_Scan_Tab_Category_Divider_Workloads_Selected"] as Style;
        }

        /// <summary>
        /// Convert
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var category = (CollectionCategory)value;
            var divider = (string)parameter;
            // The value is unboxed straight to CollectionCategory. The divider's own highlight is
            // computed only when a divider name was given and the helper's IsValid accepts the
            // category; otherwise the divider is not selected.
            if (!string.IsNullOrEmpty(divider) && CollectionCategoryInstance.IsValid(category))
            {
                return GetStyle(divider, category);
            }
            return _notSelected;
        }

        /// <summary>
        /// Convert Back
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Each category lights two neighbouring dividers, and neighbours overlap. For example,
        /// with File selected, "DividerTwo" and "DividerThree" get _fileSelected, while
        /// "DividerOne" gets _notSelected. Names are compared exactly and are case-sensitive.
        /// </summary>
        private Style GetStyle(string divider, CollectionCategory button)
        {
            if (button == CollectionCategory.ServerAndCloud)
            {
                if (divider == "DividerOne" || divider == "DividerTwo") return _serverAndVirtSelected;
            }
            else if (button == CollectionCategory.File)
            {
                if (divider == "DividerTwo" || divider == "DividerThree") return _fileSelected;
            }
            else if (button == CollectionCategory.Storage)
            {
                if (divider == "DividerThree" || divider == "DividerFour") return _storageSelected;
            }
            else if (button == CollectionCategory.DataProtection)
            {
                if (divider == "DividerFour" || divider == "DividerFive") return _dataProtectionSelected;
            }

            // Reached for any divider outside the selected category's pair, or for a category
            // without a branch above.
            return _notSelected;
        }
    }
}

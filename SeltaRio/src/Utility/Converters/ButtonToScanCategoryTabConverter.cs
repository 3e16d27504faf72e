/*
 * Chooses the Style for a scan category tab from two bound values: whether the tab is selected and
 * which category it stands for. The constructor loads ButtonTabStyles once and caches a selected
 * and a not-selected Style for each of five categories. Convert turns the category into a
 * CollectionCategory through the shared helper, then picks the pair for that category and one
 * Style by the flag. When the category cannot be resolved, the DataProtection pair is used.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Converters
{
    /// <summary>
    /// ButtonToScanCategoryTabConverter
    /// Returns the styling used for the scan category tabs based on the selected state and the category.
    /// </summary>
    public class ButtonToScanCategoryTabConverter : IMultiValueConverter
    {
        private ResourceDictionary _resDict;

        /// <summary>
        /// Reads the shared helper instance on every access instead of storing it in a field.
        /// </summary>
        private CollectionCategoryHelper CollectionCategoryInstance
        {
            get { return SingeltonBase<CollectionCategoryHelper>.Instance; }
        }

        /// <summary>
        /// Fields are paired per category, one for the selected state and one for the not-selected
        /// state, and they are filled once by the constructor.
        /// </summary>
        private Style _serverAndVirtSelected;
        private Style _serverAndVirtNotSelected;
        private Style _fileSelected;
        private Style _fileNotSelected;
        private Style _storageSelected;
        private Style _storageNotSelected;
        private Style _dataProtectionSelected;
        private Style _dataProtectionNotSelected;
        private Style _workloadsSelected;
        private Style _workloadsNotSelected;

        /// <summary>
        /// Creates a new instance of the <see cref="ButtonToScanCategoryTabConverter"/> class.
        /// </summary>
        public ButtonToScanCategoryTabConverter()
        {
            _resDict = new ResourceDictionary();
            _resDict.Source = new Uri("/SeltaRio;component/ResourceDictionaries/Global/ButtonTabStyles.xaml", UriKind.RelativeOrAbsolute);

            // An entry that is missing from the dictionary or is not a Style leaves its field
            // null, and Convert then returns null for that case.
            _serverAndVirtSelected = _resDict["ServerAndVirt_Selected"] as Style;
            _serverAndVirtNotSelected = _resDict["ServerAndVirt_NotSelected"] as Style;

            _fileSelected = _resDict["File_Selected"] as Style;
            _fileNotSelected = _resDict["File_NotSelected"] as Style;

            _storageSelected = _resDict["Storage_Selected"] as Style;
            _storageNotSelected = _resDict["Storage_NotSelected"] as Style;

            _dataProtectionSelected = _resDict["DataProtection_Selected"] as Style;
            _dataProtectionNotSelected = _resDict["DataProtection_NotSelected"] as Style;

            _workloadsSelected = _resDict["Workloads_Selected"] as Style;
            _workloadsNotSelected = _resDict["Workloads_NotSelected"] as Style;
        }

        /// <summary>
        /// Convert
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding order is fixed: index 0 must be a boxed bool, and index 1 is the
            // category. A missing or non-bool first value throws.
            var selected = (bool)value[0];
            var category = value[1];

            var collectionCategory = CollectionCategory.None;
            // The category goes through ToString, so it may be bound as an enum or as text. For
            // example, a selected tab whose category text parses to File returns _fileSelected.
            if (CollectionCategoryInstance.TryParse(category.ToString(), out collectionCategory))
            {
                switch (collectionCategory)
                {
                    case CollectionCategory.ServerAndCloud:
                        if (!selected) return _serverAndVirtNotSelected;
                        return _serverAndVirtSelected;
                    case CollectionCategory.File:
                        if (!selected) return _fileNotSelected;
                        return _fileSelected;
                    case CollectionCategory.Storage:
                        if (!selected) return _storageNotSelected;
                        return _storageSelected;
                    case CollectionCategory.DataProtection:
                        if (!selected) return _dataProtectionNotSelected;
                        return _dataProtectionSelected;
                    case CollectionCategory.Workloads:
                        if (!selected) return _workloadsNotSelected;
                        return _workloadsSelected;
                }
            }


            // This is reached when TryParse fails or gives a category with no case above, and the
            // DataProtection styles are used for it.
            if (!selected) return _dataProtectionNotSelected;
            return _dataProtectionSelected;
 
        }

        /// <summary>
        /// Convert Back
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Multi-binding write-back is unsupported and throws.
            throw new NotImplementedException();
        }
    }
}

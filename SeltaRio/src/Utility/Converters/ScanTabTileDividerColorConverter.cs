/*
 * Picks a divider Style for a scan tile from its category, with one Style cached per category from
 * ButtonTabStyles. The bound value is resolved to a CollectionCategory through the shared helper,
 * and ServerAndVirt is the fallback colour.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Converters
{
    public class ScanTabTileDividerColorConverter : IValueConverter
    {
        private ResourceDictionary _resDict;

        private Style _serverAndVirtColor;
        private Style _fileColor;
        private Style _storageColor;
        private Style _dataProtectionColor;
        private Style _workloadsColor;

        private CollectionCategoryHelper CollectionCategoryInstance
        {
            get { return SingeltonBase<CollectionCategoryHelper>.Instance; }
        }

        public ScanTabTileDividerColorConverter()
        {
            _resDict = new ResourceDictionary();
            _resDict.Source = new Uri("/SeltaRio;component/ResourceDictionaries/Global/ButtonTabStyles.xaml", UriKind.RelativeOrAbsolute);

            _serverAndVirtColor = _resDict["Scan_Tab_Divider_ServerAndVirt"] as Style;
            _fileColor = _resDict["Scan_Tab_Divider_File"] as Style;
            _storageColor = _resDict["Scan_Tab_Divider_Storage"] as Style;
            _dataProtectionColor = _resDict["Scan_Tab_Divider_DataProtection"] as Style;
            _workloadsColor = _resDict["Scan_Tab_Divider_Workloads"] as Style;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var category = CollectionCategory.None;
            // The value's text is parsed, so both enum values and names work, and null throws on
            // ToString. For example, text that parses to Storage returns _storageColor.
            if (CollectionCategoryInstance.TryParse(value.ToString(), out category))
            {
                switch (category)
                {
                    case CollectionCategory.ServerAndCloud:
                        return _serverAndVirtColor;
                    case CollectionCategory.File:
                        return _fileColor;
                    case CollectionCategory.Storage:
                        return _storageColor;
                    case CollectionCategory.DataProtection:
                        return _dataProtectionColor;
                    case CollectionCategory.Workloads:
                        return _workloadsColor;
                }
            }


            // A failed parse, or a category with no case such as None, gets the ServerAndVirt
            // colour.
            return _serverAndVirtColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

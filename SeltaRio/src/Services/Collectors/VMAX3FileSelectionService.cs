/*
 * Handles the step after file selection for a VMAX_3 collection. It stores the chosen files and
 * sends a request naming the first file to the first available target. The target's reply comes
 * back through a callback into the overloaded GoNextStep. That overload checks that the file's
 * schema is supported and that at least one supported SID exists. Only then does it save the SIDs
 * and continue the base file-selection flow; for other collection types the override only stores
 * the file list.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Storage.VMAX;
using Newtonsoft.Json;
using System.Linq;
using SeltaRio.Utility.Enums;
using static DotNetPLog.Strings;


namespace SeltaRio.Services.Collectors
{
    public class VMAX3FileSelectionService : FileSelectionService
    {
        private CollectionTypeHelper CollectionTypeInstance
        {
            get { return CollectionTypeHelper.Instance; }
        }
        public VMAX3FileSelectionService(VMAX3FileSelectionController vmax3FileSelectionController) : base(vmax3FileSelectionController) { }
        protected override void GoNextStep(FileSelectionViewModel viewModel)
        {
            // The file list is saved before the type check, so every collection type gets it.
            AppRunner.Settings.FileList = viewModel.FileSelectionAttribute;
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3)
            {
                // Only the first selected file is sent, so at least one file must be selected.
                string filePath = AppRunner.Settings.FileList[0].FilePath;
                _ = TargetManager.Instance;
                Target target = _targetManager.GetTargets().FirstOrDefault();
                
                // With no target, no request is sent and the flow does not advance.
                if (target != null)
                {
                    // Backslashes are doubled so a Windows path stays valid inside the JSON
                    // string; C:\db\x.bin becomes C:\\db\\x.bin.
                    string requestedMessage = @"{""messageName"" : ""Vmax-3-ExtractSidFromSymapidb"",""data"":{ ""symapidb_bin"" :""" + filePath.ToString().Replace("\\", "\\\\") + @"""}}";
                    // Assigning the callback replaces any earlier one, and the reply is routed to
                    // the overload with the same view model.
                    _targetManager.Target2GenericCallback = (topic, jsonPayload) =>
                    {
                        GoNextStep(topic, jsonPayload, viewModel);
                    };

                    // Send the request via payload
                    _targetManager.DoTarget2GenericMethod(target, requestedMessage);
                }
            }
        }

        protected void GoNextStep(string topic, string jsonPayload, FileSelectionViewModel viewModel)
        {
            // Replies under any other topic are ignored.
            if (topic == "Vmax-3-ExtractSidResponse")
            {
                dynamic response = JsonConvert.DeserializeObject<dynamic>(jsonPayload);
                // The "data" part of the payload is turned back into text and then deserialized
                // into the typed response model.
                Vmax3ExtractSidResponseModel responseModel = JsonConvert.DeserializeObject<Vmax3ExtractSidResponseModel>(response["data"].ToString());
                
                var supportedSidsOnly = responseModel.Sids.Where(x => x.IsSupportedForVmax3)
                       .ToList<SymIdDataModel>();


                // The schema check runs before the empty-SID check, so an unsupported file reports
                // that error first; either error stops the step without advancing.
                if (responseModel.IsSymapidbBinSupportedByCollector == false)
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.StringErrTitleSymapidbSchemaNotSupported), Strings.GetString(StringIndex.StringErrMsgSymapidbSchemaNotSupported), CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_3),
                  Strings.GetString(StringIndex.StringLinkHelp), false, null);
                    return;
                }

                if (supportedSidsOnly.Count == 0)
                {
                    AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.StringErrTitleSymapidbSchemaNoSids), Strings.GetString(StringIndex.StringErrMsgSymapidbSchemaNoSids), CollectionTypeInstance.GetSupportSite(CollectionType.VMAX_3),
                   Strings.GetString(StringIndex.StringLinkHelp), false, null);
                    return;
                }

                // The filtered SIDs are stored under this key for later steps to read.
                AppRunner.Settings.AddOrUpdateToDataContext("Vmax3_SidsList", supportedSidsOnly);

                // The base flow continues only once the reply has passed both checks.
                base.GoNextStep(viewModel);
            }
        }
    }
}

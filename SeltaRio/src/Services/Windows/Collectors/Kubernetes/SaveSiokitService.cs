/*
 * Builds the screen where the user chooses the folder and file name for the collection output. The
 * folder defaults to the application base directory. SetFileName derives a unique name from the
 * stored project name, and SetCollectorRunOverrides switches the name, title, button and icon
 * between SIOKIT and Excel modes based on "UploadOption". GoNext validates the values, asks before
 * overwriting, then stores FileName, FilePath and IsBeingBackedUp and advances. GetViewModel must
 * run before the public setters because they work on the cached _viewModel.
 */
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using SeltaRio.Utility.Handler;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using DotNetPLog;
using System.Windows.Media.Imaging;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    public class SaveSiokitService : IService<SaveSiokitViewModel>
    {

        private SaveSiokitViewModel _viewModel;
        private readonly SaveSiokitController _controller;
        private readonly IStateManager _stateManager; 

        public SaveSiokitService(SaveSiokitController controller, IStateManager stateManager)
        {

            _controller = controller;
            _stateManager = stateManager;

        }

        public SaveSiokitViewModel GetViewModel()
        {
            SaveSiokitViewModel viewModel = new SaveSiokitViewModel();

            viewModel.Back = new ButtonObject(cmd => _controller.GoBack());
            viewModel.Back.Text = "Back";

            viewModel.Cancel = new ButtonObject(cmd =>
            {
                AppRunner.ResetCollectorProcess();
            });
            viewModel.Cancel.Text = "Cancel";

            viewModel.SetTitle("Save your SIOKIT File");
            viewModel.SetDescription("At the end of you collection, an SIOKIT file will automatically be generated that contains all of the data gathered during the collection. If you are streaming your data in near real time to the GartaTro web service, then this file might be redundant. However, it may always be used as a backup in case the network connection with GartaTro is disrupted. This file will automatically be appended with the .siokit file extension.");


            viewModel.Next = new ButtonObject(cmd => GoNext(viewModel));

            viewModel.Next.Text = "Next";
            viewModel.SaveFilePath = new TextBoxObject {Title = "Save file to", Content = AppDomain.CurrentDomain.BaseDirectory, Hint = "hello"};

            viewModel.FileName = new TextBoxObject { Title = "File Name" };

            viewModel.Browse = new ButtonObject(cmd => BrowseForFolder(viewModel));
            viewModel.Browse.Text = "Browse";
            
            _viewModel = viewModel;
            return viewModel;
        }
        
        public void SetFileName()
        {
            // The collection type defaults to None when none is stored, and None yields an empty
            // base name.
            var collectionType = CollectionType.None;
            if (_stateManager.Contains<CollectionType>("CollectionType"))
            {
                collectionType = _stateManager.Get<CollectionType>("CollectionType");
            }

            var siokitNameBase = collectionType == SeltaRio.Utility.Enums.CollectionType.None ? "" : collectionType.ToString();
            var projectName = string.Empty;
            if (_stateManager.Contains<string>("ProjectName"))
            {
                projectName = _stateManager.Get<string>("ProjectName");
            }

            // A non-blank project name is passed through SanitizeFileName with "_" and suffixed
            // with ".siokit". Otherwise the base name from the collection type is used.
            var filename = string.IsNullOrWhiteSpace(projectName) ? siokitNameBase :
                string.Concat(projectName.SanitizeFileName("_"), ".siokit");
            
            // Uniqueness is checked against the current folder, and the mode overrides then run on
            // the result.
            _viewModel.FileName.Content = filename.GetUniqueFileName(_viewModel.SaveFilePath.Content);
            SetCollectorRunOverrides();
        }

        public void SetCollectorRunOverrides() 
        {
            // "UploadOption" is read without a Contains check, so it must already be in state
            // before this runs.
            if (_stateManager.Get<CollectorRunOutputOptions>("UploadOption").Equals(CollectorRunOutputOptions.InventoryMode))
            {
                // Replace swaps every occurrence, so "Prod.siokit" becomes "Prod.xlsx". The else
                // branch reverses this, which lets the mode be switched back and forth.
                _viewModel.FileName.Content = _viewModel.FileName.Content.Replace(".siokit", ".xlsx");
                _viewModel.Title.Value = Strings.GetString(Strings.StringIndex.TitleSaveExcelFile);
                _viewModel.Next.Text = Strings.GetString(Strings.StringIndex.BtnExportToExcelAndAssess);
                _viewModel.Icon.Value = new BitmapImage(new Uri("pack://application:,,,/SeltaRio;component/Resources/InventoryIcon.png"));
            }
            else
            {
                _viewModel.FileName.Content = _viewModel.FileName.Content.Replace(".xlsx", ".siokit");
                _viewModel.Title.Value = "Save your SIOKIT File";
                _viewModel.Next.Text = "Create File";
                _viewModel.Icon.Value = new BitmapImage(new Uri("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png"));
            }
        }

        private void BrowseForFolder(SaveSiokitViewModel viewModel)
        {
            // The dialog opens at the current folder. An empty result means nothing was picked and
            // the path stays as it is.
            string selectedPath = UtilityHelper.OpenFolderDialog(viewModel.SaveFilePath.Content);
            if (!string.IsNullOrEmpty(selectedPath))
            {
                ApplySelectedFolder(viewModel, selectedPath);
            }
        }
        
        /// <summary>
        /// True only for UploadNow. The result is stored as IsBeingBackedUp.
        /// </summary>
        public bool IsBackingUpUploaded()
        {
            return _stateManager.Get<CollectorRunOutputOptions>("UploadOption").Equals(CollectorRunOutputOptions.UploadNow);
        }

        private void ApplySelectedFolder(SaveSiokitViewModel viewModel, string path)
        {
            // A folder that does not exist is rejected with an error and the previous path is
            // kept.
            if (!Directory.Exists(path))
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.TitleErrorPath), Strings.GetString(Strings.StringIndex.MsgErrorInvalidSelectedPath));
                return;
            }

            viewModel.SaveFilePath.Content = path;
        }

        private void GoNext(SaveSiokitViewModel viewModel)
        {
           if (!viewModel.VerifyFileValues())
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.TitleErrorPath), Strings.GetString(Strings.StringIndex.MsgErrorInvalidSelectedPath));
                return;
            }

            // The replace warning appears only when the target file exists. Declining it keeps the
            // user on this screen.
            if (File.Exists(Path.Combine(viewModel.SaveFilePath.Content, viewModel.FileName.Content)) && !AppRunner.DisplayWarningMessage(Strings.GetString(Strings.StringIndex.TitleWarningReplaceFile), Strings.GetString(Strings.StringIndex.MsgWarnReplaceFile)))
            {
                return;
            }

            // These values are stored for the following steps before moving on.
            _stateManager.Add("FileName", viewModel.FileName.Content);
            _stateManager.Add("FilePath", viewModel.SaveFilePath.Content);
            _stateManager.Add("IsBeingBackedUp", IsBackingUpUploaded());
            _controller.GoNext();
        }
    }
}

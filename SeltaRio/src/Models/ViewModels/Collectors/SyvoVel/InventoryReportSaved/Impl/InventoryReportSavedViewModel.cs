/*
 * Backs the confirmation page shown after an inventory report is saved, filling its texts from the
 * string table once in the constructor. The main-menu and quit commands each await the model's
 * ResetSyvoVel before raising NextClicked or CancelClicked, so the page that follows sees the
 * reset state. Only the header and paragraph text raise PropertyChanged; the other texts are set
 * once and not announced.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.Commands;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InventoryReportSaved.Impl;

/// <summary>
/// Confirmation screen shown after an inventory report is saved. Both of its exits reset the
/// syvovel state before leaving.
/// </summary>
public class InventoryReportSavedViewModel : IInventoryReportSavedViewModel
{

    /// <summary>
    /// Supplies the reset that both exit commands run before leaving the page.
    /// </summary>
    private readonly IInventoryReportSavedModel _model;

    private string _headerText;

    public InventoryReportSavedViewModel(IInventoryReportSavedModel model)
    {
        _model = model;
        Initialize();
    }

    #region Properties

    public string HeaderText
    {
        get => _headerText;
        set
        {
            _headerText = value;
            NotifyPropertyChanged();
        }
    }

    private string _paragraphOne;
    public string ParagraphOneText
    {
        get => _paragraphOne;
        set
        {
            _paragraphOne = value;
            NotifyPropertyChanged();
        }
    }

    public bool ContainFilePath { get; set; }

    public string QuitButtonText { get; set; }

    public string FilePathText { get; set; }

    public string ExcelPath { get; set; }

    public string GoToMainMenuButtonText { get; set; }

    public string GoToWebPortalButtonText { get; set; }

    public ButtonObject OpenExcelButton { get; set; }

    #endregion

    #region Commands

    public ICommand GoToWebPortalButtonAction { get; set; }

    public ICommand GoToMainMenuButtonAction { get; set; }

    public ICommand QuitButtonAction { get; set; }

    public ICommand FilePathAction { get; set; }

    #endregion
    public event PropertyChangedEventHandler PropertyChanged;

    public event EventHandler BackClicked;
    public event EventHandler NextClicked;
    public event EventHandler CancelClicked;

    /// <summary>
    /// Nothing on this page depends on visibility, so the returned task is already complete.
    /// </summary>
    public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
    {
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        // Clearing the handlers lets the host's subscriptions go when the page is disposed; this
        // class subscribes to nothing outside itself.
        BackClicked = null;
        CancelClicked = null;
        NextClicked = null;
        PropertyChanged = null;
    }

    private void Initialize()
    {
        InitializeLabels();

        GoToMainMenuButtonAction = new AsyncCommand(async () => {
            // The reset is awaited before NextClicked, so if it throws, the event is not raised.
            await _model.ResetSyvoVel();
            NextClicked?.Invoke(this, EventArgs.Empty);
        });

        QuitButtonAction = new AsyncCommand(async () => {
            // Same order as the main-menu command: reset first, then CancelClicked.
            await _model.ResetSyvoVel();
            CancelClicked?.Invoke(this, EventArgs.Empty);
        });

        GoToWebPortalButtonAction = new RelayCommand((obj) => false, (obj) =>
        {
            _model.LaunchWebPortal();
        });

        FilePathAction = new RelayCommand((obj) => false, (obj) =>{});
    }

    private void InitializeLabels()
    {
        // Assigning through HeaderText raises PropertyChanged, but nothing can be subscribed yet
        // because this runs inside the constructor.
        HeaderText = Strings.GetString(Strings.StringIndex.INVENTORY_MODE_SAVED_HEADER);
        QuitButtonText = Strings.GetString(Strings.StringIndex.BTN_QUIT);
        FilePathText = Strings.GetString(Strings.StringIndex.TEXT_EXPLANATION_FOR_LAST_ITEM);
        GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.TEXT_GO_TO_MAIN_MENU);
        ParagraphOneText = string.Empty;
        GoToWebPortalButtonText = string.Empty;
        OpenExcelButton = new ButtonObject((obj) => { }, (obj) => false);
    }

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

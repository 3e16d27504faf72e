/*
 * Builds the add-array screen's view model and starts a connection to the address the user typed.
 * GetViewModel fills the labels, sets empty address and user name fields and a null password,
 * wires the three buttons, and stores the model in _viewModel. The add button later reads the
 * address from that stored model and passes it to ConnectToArray, which registers this controller
 * and a new ServerConnectionProvider with the shared helpers, sets the target and starts the
 * current asset type's connection. GetCredentialsResponseModel reads the user name and password
 * back from the same stored model, so GetViewModel must run first.
 */
using DotNetPLog;

using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Utility.Enums;

using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Shared
{
    public class AddArrayService : CredentialsServiceBase<AddArrayController, AddArrayViewModel>
    {
        #region Properties

        private ConnectionHelper ConnectionInstance => SingeltonBase<ConnectionHelper>.Instance;

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for AddArrayService. Initializes local fields with provided values
        /// </summary>
        /// <param name="controller">Instance of add array controller, provides logic for navigation</param>
        public AddArrayService(AddArrayController controller) : base(controller)
        {
        }
        #endregion
        #region Methods

        #region Public

        /// <summary>
        /// Instantiates GUI values and containers, and returns an instance
        /// of AddArrayViewModel.
        /// </summary>
        /// <returns> View model </returns>
        public AddArrayViewModel GetViewModel(CollectionType type = CollectionType.Avamar)
        {
            AddArrayViewModel viewModel = new AddArrayViewModel()
            {

                ParagraphOneText = Strings.GetString(StringIndex.ADD_ARRAY_PARAGRAPH_1),
                InputHeaderText = Strings.GetString(StringIndex.ADD_ARRAY_INPUT_HEADER),
                AddArrayButtonText = Strings.GetString(StringIndex.ADD_ARRAY_BUTTON),
                ArrayListHeaderText = Strings.GetString(StringIndex.ADD_ARRAY_LIST_HEADER),
                EmptyArrayListText = Strings.GetString(StringIndex.ADD_ARRAY_NO_DEVICES_TEXT),
                CancelButtonText = Strings.GetString(StringIndex.CANCEL_BUTTON),
                NextButtonText = Strings.GetString(StringIndex.NEXT_BUTTON),
                Address = new StringField() { Label = Strings.GetString(StringIndex.DEVICE_ADDRESS), Value = "" },
                UserName = new StringField() { Label = Strings.GetString(StringIndex.USERNAME), Value = "" },
                Password = new SecureStringField() { Label = Strings.GetString(StringIndex.PASSWORD), Value = null }
            };

            // The address is read from _viewModel when the button is clicked, not when the command
            // is built, so it picks up whatever the user has typed by then; the collection type
            // comes from the current settings.
            viewModel.AddArrayButtonAction = new RelayCommand((x) => ConnectToArray(_viewModel.Address.Value, AppRunner.Settings.CurrentCollectionType));

            viewModel.CancelButtonAction = new RelayCommand((x) => AppRunner.ResetCollectorProcess());
            // Next is enabled only while the panel's array list holds at least one entry, so the
            // user cannot move on before adding an array.
            viewModel.NextButtonAction = new RelayCommand((x) => { return _controller.Panel.lsbArrays.Items.Count > 0; },
                (x) => _controller.GoNext());
            // Storing the model here is what lets the add command and GetCredentialsResponseModel
            // see the same fields the view edits.
            _viewModel = viewModel;

            return viewModel;
        }

        public override CredentialsResponseModel GetCredentialsResponseModel()
        {
            // Returns the current field values, so a password still unset yields a null Password.
            return new CredentialsResponseModel()
            {
                UserName = _viewModel.UserName.Value,
                Password = _viewModel.Password.Value
            };
        }

        public void ConnectToArray(string address, CollectionType type)
        {
            // The credentials helper and connection provider are set, then the target, and
            // StartConnection is called only after all three are in place.
            SingeltonBase<CredentialsHelper>.Instance.SetCurrentConnection(_controller);
            SingeltonBase<ConnectionHelper>.Instance.SetCurrentConnection(new ServerConnectionProvider(_controller));
            SingeltonBase<ConnectionHelper>.Instance.SetCurrentTarget(address);
            AppRunner.Settings.CurrentAssetType.StartConnection();
        }
        #endregion

        #endregion
    }
}

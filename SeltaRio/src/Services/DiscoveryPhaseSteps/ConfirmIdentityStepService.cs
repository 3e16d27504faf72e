/*
 * Builds the identity-confirmation step, which shows the end user and, when present, a requesting
 * consultant as read from the meta file. The people are filled in only when the meta file is valid
 * and its client certificate has not yet expired; otherwise both stay null. Confirming saves
 * IdentityAccepted and moves the step controller forward. Going back clears and saves EulaAccepted
 * before returning to the previous step, and refusing shuts the application down with
 * IDENTITY_NOT_CONFIRMED. The built view model is also stored in _viewModel.
 */
using DotNetPLog;
using SeltaRio.Controllers.DiscoveryPhaseControllers;
using SeltaRio.Helper;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.Entities;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Properties;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using System;

namespace SeltaRio.Services.DiscoveryPhaseSteps
{
    public class ConfirmIdentityStepService : ServiceBase<ConfirmIdentityStepController, ConfirmIdentityStepViewModel>
    {
        public ConfirmIdentityStepService(ConfirmIdentityStepController controller) : base(controller) { }

        public override ConfirmIdentityStepViewModel GetViewModel()
        {
            Person endUser = null;
            Person consultant = null;
            // The expiry date is compared with UtcNow using a strict less-than, so a certificate
            // whose expiry equals the current instant is already treated as expired.
            DateTime metaFileClientCertExpirationDate = _targetManager.GetMetaClientCertExpirationDate();
            if (_targetManager.IsMetaValid() && DateTime.UtcNow < metaFileClientCertExpirationDate)
            {
                // do the translation from meta to identity view model
                endUser = new Person()
                {
                    FirstName = new StringField()
                    {
                        Label = Strings.GetString(Strings.StringIndex.FIRST_NAME),
                        Value = MetaFileHelper.OwnerFirstName
                    },
                    LastName = new StringField()
                    {
                        Label = Strings.GetString(Strings.StringIndex.LAST_NAME),
                        Value = MetaFileHelper.OwnerLastName
                    },
                    CompanyName = new StringField()
                    {
                        Label = Strings.GetString(Strings.StringIndex.COMPANY_NAME),
                        Value = MetaFileHelper.OwnerCompanyName
                    },
                };
                // The consultant block is built only when a requester first name is present; a
                // requester with only a last name or an email is not shown.
                if (!string.IsNullOrEmpty(MetaFileHelper.RequesterFirstName))
                {
                    consultant = new Person()
                    {
                        FirstName = new StringField()
                        {
                            Label = Strings.GetString(Strings.StringIndex.FIRST_NAME),
                            Value = MetaFileHelper.RequesterFirstName
                        },
                        LastName = new StringField()
                        {
                            Label = Strings.GetString(Strings.StringIndex.LAST_NAME),
                            Value = MetaFileHelper.RequesterLastName
                        },
                        CompanyName = new StringField()
                        {
                            Label = Strings.GetString(Strings.StringIndex.COMPANY_NAME),
                            Value = MetaFileHelper.RequesterCompany
                        },
                        Email = new StringField()
                        {
                            Label = Strings.GetString(Strings.StringIndex.EMAIL),
                            Value = MetaFileHelper.RequesterEmail
                        }
                    };
                }
            }


            //Commands
            Predicate<object> canExecuteContinue = ((x) => !AppRunner.EulaAccepted);
            // The Back command is given the predicate above, so it can execute only while
            // AppRunner reports the EULA as not accepted.
            Action<object> executeGoBack = (x) => GoToBack();
            Action<object> executeContinue = (x) => IdentityConfirmed();
            Action<object> executeCancel = (x) => AppRunner.ShutdownApplication(ExitCodes.IDENTITY_NOT_CONFIRMED);

            var viewModel = new ConfirmIdentityStepViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.WELCOME),
                InstructionsText = string.Format(Strings.GetString(Strings.StringIndex.IDENTITY_CHECK_INSTRUCTIONS), _targetManager.GetMetaFileAppUrl()),
                EndUser = endUser,
                ConsultantSectionTitle = Strings.GetString(Strings.StringIndex.THIRD_PARTY_SUBMISSION),
                ConsultantSectionText = Strings.GetString(Strings.StringIndex.THIRD_PARTY_SUBMISSION_INSTRUCTIONS),
                Consultant = consultant,
                BackButtonText = Strings.GetString(Strings.StringIndex.BACK),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL),
                ConfirmButtonText = Strings.GetString(Strings.StringIndex.IDENTITY_CHECK_CONFIRM_CONTINUE),
                GoBack = new RelayCommand(canExecuteContinue, executeGoBack),
                ConfirmIdentity = new RelayCommand(executeContinue),
                RefuteIdentity = new RelayCommand(executeCancel)
            };

            System.Windows.Media.ImageSource result = null;
            // The logo is set only when the meta file supplies one; otherwise ConsultantLogo keeps
            // its default value.
            if (MetaFileHelper.GetLogo(out result))
            {
                viewModel.ConsultantLogo = result;
            }
            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// The confirmation is saved to user settings before the controller moves on.
        /// </summary>
        private void IdentityConfirmed()
        {
            Settings.Default.IdentityAccepted = true;
            Settings.Default.Save();
            _controller.GoNext();
        }

        /// <summary>
        /// EULA acceptance is cleared and saved before moving back, so the saved settings no longer
        /// record it as accepted.
        /// </summary>
        private void GoToBack()
        {
            Settings.Default.EulaAccepted = false;
            Settings.Default.Save();
            _controller.GoBack();
        }
    }
}

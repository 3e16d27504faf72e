/*
 * Generic base for modal controllers that pairs a WPF window with a service and keeps AppRunner's
 * window stack in step with that window. Subclasses assign _modal and _service, usually in their
 * constructors. The open, dialog, close and hide methods return silently while _modal is null.
 * Otherwise they register or unregister the window with AppRunner before making the WPF call.
 */
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Utility.Enums;
using SeltaRio.Services.Modals;
using System;
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;

namespace SeltaRio.Controllers.Modals.Base
{
    #region IModalController
    public abstract class BaseModalController<TModal, TService> : IModalController where TModal : Window where TService : BaseModalService
    {
        protected TModal _modal;
        protected TService _service;

        public void AddHyperlinkText(ref TextBlock control, string text)
        {
            // The text is cleared first, so null or empty text leaves the block blank. Visibility
            // is only ever switched on here, never back off.
            control.Text = "";
            if (!string.IsNullOrEmpty(text))
            {
                control.Visibility = Visibility.Visible;
                control.AddTextWithLinks(text);
            }
        }

        public virtual void RetryConnection() { }

        public virtual void OpenModal()
        {
            if (_modal == null)
                return;

            AppRunner.AddWindowToStack(_modal);
            _modal.Show();
        }

        public virtual void ShowDialogModal()
        {
            if (_modal == null)
                return;

            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }

        public virtual void CloseModal()
        {
            if (_modal == null)
                return;

            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
        
        public virtual void HideModal()
        {
            if (_modal == null)
                return;

            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Hide();
        }

        public virtual IntPtr GetModalHandler()
        {
            // The handle is IntPtr.Zero until the window's native window has been created.
            return new System.Windows.Interop.WindowInteropHelper(_modal).Handle;
        }

    }
    #endregion
}

/*
 * View model for a please-wait dialog with localized title and message. If it is built with a
 * task, it raises YesClicked when that task finishes, whether the task succeeded, failed or was
 * cancelled. With no task, nothing here ever raises the event.
 */
using SeltaRio.Controls.Modals;
using DotNetPLog;
using System;
using System.Threading.Tasks;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.PleaseWait.Impl
{
    public class PleaseWaitModalViewModel : IPleaseWaitModalViewModel, IModalViewModel
    {
        public PleaseWaitModalViewModel(Task taskToComplete = null)
        {
            Initialize(taskToComplete);
        }

        public string Title { get; set; }
        public string Message { get; set; }

        private readonly object syncRoot = new object();
        private EventHandler yesClicked;
        private bool taskCompleted;

        public event EventHandler YesClicked
        {
            add
            {
                bool completed;
                lock (syncRoot)
                {
                    yesClicked += value;
                    completed = taskCompleted;
                }
                if (completed)
                {
                    // Raised on a pool thread, as the continuation does, so a modal that subscribes
                    // in its constructor is not closed before it is shown.
                    Task.Run(() => value?.Invoke(this, EventArgs.Empty));
                }
            }
            remove
            {
                lock (syncRoot)
                {
                    yesClicked -= value;
                }
            }
        }
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;

        private void Initialize(Task taskToComplete = null)
        {
            InitializeLabels();

            // A continuation added to a task that has already finished is still scheduled, so the
            // event fires shortly after construction.
            taskToComplete?.ContinueWith(task =>
            {
                EventHandler handler;
                lock (syncRoot)
                {
                    taskCompleted = true;
                    handler = yesClicked;
                }
                handler?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Clearing the handlers means a continuation that runs after disposal invokes nothing.
        /// </summary>
        public void Dispose()
        {
            lock (syncRoot)
            {
                yesClicked = null;
            }
            NoClicked = null;
            CancelClicked = null;
        }

        private void InitializeLabels()
        {
            // Initialize runs before both lookups below, so the string table is set up before
            // GetString reads from it.
            Strings.Initialize();

            Title = Strings.GetString(Strings.StringIndex.IDS_CONTACTING_SYVOVEL);
            Message = Strings.GetString(Strings.StringIndex.IDS_CONTACTING_SYVOVEL_NEXT_WORDS);
        }
    }
}

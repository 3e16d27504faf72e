/*
 * Fills the wait dialog's title and message from the string table. When given a task, it raises
 * YesClicked once that task ends. With no task, nothing here ever raises YesClicked.
 */
using DotNetPLog;
using System;
using System.Threading.Tasks;

namespace SeltaRio.SyvoVel.PleaseWait.Impl
{
    public class PleaseWaitModalViewModel : IPleaseWaitModalViewModel
    {
        public string Title { set; get; }
        public string Message { set; get; }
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

        public PleaseWaitModalViewModel(Task taskToComplete = null)
        {
            Initialize(taskToComplete);
        }
        private void Initialize(Task taskToComplete = null)
        {
            InitializeLabels();
            // ContinueWith fires however the task finishes, including by fault or cancellation, so
            // YesClicked does not by itself mean the task succeeded.
            taskToComplete?.ContinueWith((task) =>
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
            Strings.Initialize();
            Title = Strings.GetString(Strings.StringIndex.CP_PleaseWait);
            Message = Strings.GetString(Strings.StringIndex.OPM_AreYouSure);
        }
    }
}

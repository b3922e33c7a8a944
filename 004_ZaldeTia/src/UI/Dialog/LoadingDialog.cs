/*
 * Shows a top-most loading window while queued actions run one at a time on a dedicated background
 * thread. ShowLoading enqueues an action and its caption under a shared lock, shows the window and
 * wakes the worker. The worker (DoLoading) dequeues and runs each action, then completes the
 * returned task with success or with the thrown exception. While the window is up, the direct
 * child controls of every form known to WindowManager are disabled and each form's focused control
 * is remembered; both are restored once the queue has stayed empty for 150 ms. FinishAsync stops
 * the worker after it drains the queue, and a later ShowLoading starts a new one.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace ZaldeTia.UI.Dialog
{
    public static class LoadingDialog
    {
        /// <summary>
        /// Pairs an action with its caption; the task of TaskCompletion is what ShowLoading hands
        /// back to the caller.
        /// </summary>
        private class LoadingAction
        {
            public readonly Action AsyncAction;
            public readonly string Text;
            public TaskCompletionSource<object?> TaskCompletion = new();
            public LoadingAction(Action asyncAction, string text)
            {
                AsyncAction = asyncAction;
                Text = text;
            }
        }

        private static FormBase s_loadingForm = null!;
        private static LoadingDialogControl s_loadingDialog = null!;
        private static Thread s_thread = null!;
        /// <summary>
        /// Pending actions, enqueued and dequeued only while holding s_lock.
        /// </summary>
        private static readonly Queue<LoadingAction> s_loadingActions = new();
        /// <summary>
        /// Stack of captions for the actions now running; a nested call from the worker thread
        /// pushes on top, so the dialog can list several lines.
        /// </summary>
        private static readonly LinkedList<string> s_loadingMessageList = new();

        private static readonly object s_lock = new();
        /// <summary>
        /// Cleared only by FinishAsync; the worker keeps looping while this is true or actions
        /// remain.
        /// </summary>
        private static bool s_running = false;

        /// <summary>
        /// Innermost focused control per form, captured when forms are disabled and used to restore
        /// focus when they are re-enabled.
        /// </summary>
        private static Dictionary<Form, Control> s_focusedControlCache = new();
        /// <summary>
        /// Holds only the controls this class switched off, so re-enabling leaves controls that
        /// were already disabled untouched.
        /// </summary>
        private static readonly HashSet<Control> s_disabledControls = new();
        static LoadingDialog()
        {
            InitializeLoadingDialog();
        }

        /// <summary>
        /// Recreates the hidden form, its label control and the worker thread only when missing,
        /// disposed or finished, so it can run before every enqueue; ShowLoading already holds
        /// s_lock, and Monitor locks are reentrant.
        /// </summary>
        [MemberNotNull(nameof(s_loadingForm), nameof(s_thread), nameof(s_loadingDialog))]
        private static void InitializeLoadingDialog()
        {
            lock (s_lock)
            {
                if (s_loadingForm?.IsDisposed ?? true)
                {
                    s_loadingForm = new FormBase() { Owner = null, StartPosition = FormStartPosition.CenterScreen, TopMost = true };
                    s_loadingForm.Hide();
                }
                if (s_loadingDialog?.IsDisposed ?? true)
                {
                    s_loadingDialog = new LoadingDialogControl();
                    s_loadingForm.SwitchScreen(s_loadingDialog, disposePrevious: true);
                }

                if (s_thread is null || !s_thread.IsAlive)
                {
                    s_thread = new Thread(DoLoading);
                    // Set before Start so the new worker does not see false with an empty queue
                    // and exit at once.
                    s_running = true;
                    s_thread.Start();
                }
            }
        }

        private static void DoLoading()
        {
            // After FinishAsync clears s_running, the loop goes on until the queue is empty, so
            // every queued task still completes.
            while (s_running || s_loadingActions.Count > 0)
            {
                CancellationTokenSource cancellationTokenSource = new();
                LoadingAction loadingAction;
                lock (s_lock)
                {
                    while (s_loadingActions.Count == 0 && s_running)
                    {
                        // With the queue empty, this schedules a hide after 150 ms and sleeps
                        // until pulsed; if an action arrives first, the token is cancelled below
                        // and the hide is skipped, so back-to-back actions do not make the window
                        // flicker. ContinueWith runs even after cancellation, hence the check
                        // inside.
                        if (s_loadingForm.IsHandleCreated)
                        {
                            Task.Delay(150, cancellationTokenSource.Token).ContinueWith(_ =>
                            {
                                if (!cancellationTokenSource.IsCancellationRequested)
                                    HideLoadingForm();
                            });
                            Monitor.Wait(s_lock);
                        }
                        else
                            Monitor.Wait(s_lock, 100);
                    }

                    // Reached when FinishAsync woke the worker with nothing left to run.
                    if (!s_running && s_loadingActions.Count == 0)
                        return;

                    cancellationTokenSource.Cancel();
                    loadingAction = s_loadingActions.Dequeue();
                }

                // Runs outside the lock so ShowLoading and FinishAsync are not blocked while the
                // action works.
                RunAction(loadingAction);
            }
        }

        public static Task ShowLoading(Action asyncAction, string text = "")
        {
            LoadingAction loadingAction = new(asyncAction, text);

            // A call made from inside a running action would wait forever if queued behind that
            // action, so it runs inline; the caption list is refreshed after its entry has been
            // popped again.
            if (Thread.CurrentThread == s_thread)
            {
                RunAction(loadingAction);
                s_loadingDialog.UpdateText();

                return loadingAction.TaskCompletion.Task;
            }

            lock (s_lock)
            {
                InitializeLoadingDialog();
                s_loadingActions.Enqueue(loadingAction);
                // Only the first action of a burst shows the form and disables the other forms;
                // later ones just wake the worker.
                if (!s_loadingForm.Visible)
                    ShowLoadingForm();
                Monitor.PulseAll(s_lock);
            }

            return loadingAction.TaskCompletion.Task;
        }

        /// <summary>
        /// Requires the loading window to be visible; it is hidden on its UI thread while
        /// WindowManager shows the screen as a dialog, then shown again, so the top-most window
        /// does not cover the dialog.
        /// </summary>
        public static void ShowDialogWhileLoading(IScreen screen)
        {
            if (!s_loadingForm.Visible)
            {
                throw new InvalidOperationException("Loading dialog is not shown");
            }
            s_loadingForm.Invoke(() =>
            {
                s_loadingForm.Visible = false;
                WindowManager.Instance.ShowAsDialog(screen);
                s_loadingForm.Visible = true;
            });
        }

        private static void RunAction(LoadingAction action)
        {
            s_loadingMessageList.AddLast(action.Text);
            s_loadingDialog!.UpdateText();
            try
            {
                action.AsyncAction.Invoke();
                // Exceptions go into the task instead of propagating, so a failing action does not
                // end the worker thread.
                action.TaskCompletion.SetResult(null);
            }
            catch (Exception ex)
            {
                action.TaskCompletion.SetException(ex);
            }
            s_loadingMessageList.RemoveLast();
        }

        private static void ShowLoadingForm()
        {
            // ShowLoading may be called from any thread, so the work is marshalled to the form's
            // UI thread.
            if (s_loadingForm.InvokeRequired)
            {
                s_loadingForm.Invoke(ShowLoadingForm);
                return;
            }

            SetFormsEnabled(false);
            var form = WindowManager.Instance.ActiveForm?.Form;
            if (form is not null)
            {
                // Centres over the active form: a form at (100,100) sized 800x600 with a 400x200
                // loading window gives (100+400-200, 100+300-100) = (300,300).
                s_loadingForm.Location = form.Location + form.Size / 2 - s_loadingForm.Size / 2;
            }
            if (form?.TopMost ?? false)
            {
                // An owned form stays above its owner, so the loading window cannot end up behind
                // a top-most active form.
                s_loadingForm.Owner = form;
            }
            s_loadingForm.Show();
        }

        private static void HideLoadingForm()
        {
            // Called from a timer continuation, so the work is marshalled to the form's UI thread.
            s_loadingForm.Invoke(() =>
            {
                SetFormsEnabled(true);
                s_loadingForm.Hide();
                s_loadingForm.Owner = null;
            });
        }

        private static void SetFormsEnabled(bool enable)
        {
            if (!enable)
            {
                // The focus cache is rebuilt on each disable, so it reflects the state just before
                // the latest loading window appeared.
                s_focusedControlCache.Clear();
            }

            var formsCollection = WindowManager.Instance.Forms;
            foreach (Form form in formsCollection.Cast<Form>())
            {
                if (!enable)
                {
                    s_focusedControlCache.Add(form, GetFocusedControl(form));
                }
                SetControlChildsEnabled(form, enable);
                if (enable && s_focusedControlCache.TryGetValue(form, out var control))
                {
                    // A null or disposed control is skipped, and a throwing ActiveControl
                    // assignment is swallowed so the remaining forms are still re-enabled.
                    if (!control?.IsDisposed ?? false)
                    {
                        try
                        {
                            form.ActiveControl = control;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Walks down nested containers to the innermost active control; the result is null when a
        /// level has no active control.
        /// </summary>
        private static Control GetFocusedControl(ContainerControl control)
        {
            Control focusedControl = control.ActiveControl;
            while (focusedControl is ContainerControl containerControl)
            {
                focusedControl = containerControl.ActiveControl;
            }
            return focusedControl;
        }

        /// <summary>
        /// Only direct children are switched; in WinForms a disabled parent also makes its
        /// descendants unusable.
        /// </summary>
        private static void SetControlChildsEnabled(Control parentControl, bool enable)
        {
            foreach (Control control in parentControl.Controls)
            {
                if (!enable)
                {
                    if (control.Enabled)
                    {
                        control.Enabled = false;
                        s_disabledControls.Add(control);
                    }
                }
                else if (s_disabledControls.Remove(control))
                {
                    control.Enabled = true;
                }
            }
        }

        public static async Task FinishAsync()
        {
            // Wrap Task.Run to get ConfigureAwait(true)
            await Task.Run(() =>
            {
                // Monitor.Wait releases the lock for up to 1 ms each round, letting the worker
                // take it, drain the queue and return; the pulses wake it out of its untimed wait.
                lock (s_lock)
                {
                    s_running = false;
                    while (s_thread is not null && s_thread.IsAlive)
                    {
                        Monitor.PulseAll(s_lock);
                        Monitor.Wait(s_lock, 1);
                    }
                }
            });
        }

        [ToolboxItem(false)]
        private class LoadingDialogControl : UserControl, IScreen
        {
            /// <summary>
            /// Shown when the stack holds no non-empty caption.
            /// </summary>
            private static readonly string DEFAULT_MESSAGE = "Loading";

            private Label labelLoading = null!;

            public UserControl UserControl => this;

            public IFormBase BaseForm { get; set; } = null!;

            private System.ComponentModel.IContainer? components = null;

            public LoadingDialogControl()
            {
                InitializeComponent();
            }

            /// <summary>
            /// Sizes the hosting form to 400x200 and puts it in dialog mode.
            /// </summary>
            public Task LoadDataAsync()
            {
                BaseForm.Size = new(400, 200);
                BaseForm.FormMode = FormMode.DIALOG;
                return Task.CompletedTask;
            }

            /// <summary>
            /// Joins the stacked captions from oldest to newest, skipping empty ones and any equal
            /// to the entry just before it; "A","A","","B" gives "A" and "B" on two lines.
            /// </summary>
            public void UpdateText()
            {
                StringBuilder stringBuilder = new();
                for (var message = LoadingDialog.s_loadingMessageList.First; message != null; message = message.Next)
                {
                    if (message.Value != message.Previous?.Value && message.Value != string.Empty)
                    {
                        if (stringBuilder.Length > 0)
                            stringBuilder.AppendLine();
                        stringBuilder.Append(message.Value);
                    }
                }
                SetText(stringBuilder.Length > 0 ? stringBuilder.ToString() : DEFAULT_MESSAGE);
            }

            private void SetText(string text)
            {
                // Invoke needs a window handle, so updates made before the control has one are
                // dropped.
                if (!IsHandleCreated)
                {
                    return;
                }

                Invoke(() => labelLoading.Text = text);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && components is not null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            #region Component Designer generated code
            private void InitializeComponent()
            {
                labelLoading = new Label();
                SuspendLayout();
                // 
                // labelLoading
                // 
                labelLoading.Dock = DockStyle.Fill;
                labelLoading.Font = new Font("Segoe UI", 15F, FontStyle.Regular, GraphicsUnit.Point);
                labelLoading.Location = new Point(0, 0);
                labelLoading.Name = "labelLoading";
                labelLoading.Size = new Size(400, 200);
                labelLoading.TabIndex = 0;
                labelLoading.Text = "Loading";
                labelLoading.TextAlign = ContentAlignment.MiddleCenter;
                // 
                // LoadingDialog
                // 
                AutoScaleDimensions = new SizeF(7F, 15F);
                AutoScaleMode = AutoScaleMode.Font;
                Controls.Add(labelLoading);
                Name = "LoadingDialog";
                Size = new Size(400, 200);
                ResumeLayout(false);
            }
            #endregion

        }
    }
}

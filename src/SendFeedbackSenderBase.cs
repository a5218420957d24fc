/*
 * Runs a subclass's SendFeedback on a BackgroundWorker thread. When the work completes, it sets
 * Finished and raises Done.
 */
using System;
using System.ComponentModel;

namespace as_bootstrapper.Ui {
    public abstract class SendFeedbackSenderBase {
        private readonly BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
        public bool Finished { get; private set; }
        public bool Success { get; protected set; }

        /// <summary>
        /// Handlers receive the worker's RunWorkerCompletedEventArgs and can cast them to read any
        /// exception thrown by SendFeedback from Error.
        /// </summary>
        public virtual event EventHandler Done;

        protected SendFeedbackSenderBase() {
            this.Finished = false;
            this.Success = false;
        }

        public void Run() {
            this.worker.DoWork += this.SendFeedback;
            this.worker.RunWorkerCompleted += this.SendFeedbackDone;
            this.worker.RunWorkerAsync();
        }

        private void SendFeedbackDone(object sender, RunWorkerCompletedEventArgs e) {
            this.Finished = true;
            // Copying the delegate first means a handler removed on another thread cannot turn the
            // field null between the check and the call.
            var temp = Done;
            if (temp != null) {
                temp(this, e);
            }
        }

        protected abstract void SendFeedback(object sender, DoWorkEventArgs doWorkEventArgs);
    }
}

// Stand-in for MaterialDesignThemes' Snackbar and SnackbarMessageQueue: shows queued messages in
// turn, each for a few seconds, at the foot of the window.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf
{
    public class Snackbar : ContentControl
    {
        private SnackbarMessageQueue messageQueue;

        static Snackbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
        }

        public Snackbar()
        {
            // It stays collapsed until a message is shown, whereas the library's snackbar slides
            // in and out.
            Visibility = Visibility.Collapsed;
        }

        public SnackbarMessageQueue MessageQueue
        {
            get { return messageQueue; }
            set
            {
                messageQueue = value;
                if (value != null)
                    value.Owner = this;
            }
        }
    }

    public class SnackbarMessageQueue
    {
        private readonly Queue<object> messages = new Queue<object>();
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };

        public SnackbarMessageQueue()
        {
            timer.Tick += (sender, e) => ShowNext();
        }

        internal Snackbar Owner { get; set; }

        public void Enqueue(object content)
        {
            messages.Enqueue(content);
            if (!timer.IsEnabled)
                ShowNext();
        }

        private void ShowNext()
        {
            if (messages.Count == 0)
            {
                timer.Stop();
                if (Owner != null)
                    Owner.Visibility = Visibility.Collapsed;
                return;
            }
            object message = messages.Dequeue();
            if (Owner != null)
            {
                Owner.Content = message;
                Owner.Visibility = Visibility.Visible;
            }
            timer.Stop();
            timer.Start();
        }
    }
}

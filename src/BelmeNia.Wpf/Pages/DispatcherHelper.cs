/*
 * Queues an action on the WPF application dispatcher and returns without waiting for it; if there
 * is no application or dispatcher, the action is dropped without notice.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace BelmeNia.Wpf.Pages
{
    public static class DispatcherHelper
    {
        public static void Execute(Action action)
        {
            if (Application.Current == null || Application.Current.Dispatcher == null)
            {
                return;
            }

            // Background priority lets input and rendering work queued at higher priority run
            // first.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
        }
    }
}

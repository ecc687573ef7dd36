using System;
using System.Windows;

namespace Tobii.JalmeTro.Configuration.Common
{
    /// <summary>
    /// Runs actions on the thread of the user interface.
    /// </summary>
    public interface IInvoker
    {
        void BeginInvoke(Action action);
    }

    /// <summary>
    /// Runs actions on the dispatcher of the application.
    /// </summary>
    public class ApplicationDispatcherInvoker : IInvoker
    {
        public void BeginInvoke(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }
    }
}

using System;

namespace Frontend.Services
{
    /// <summary>
    /// Creates the view model of a page.
    /// </summary>
    public interface IViewModelProvider
    {
        object GetView(Type viewModelType);
    }

    /// <summary>
    /// The view model of the wizard's window.
    /// </summary>
    public interface IShell
    {
    }
}

using System;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;

namespace Frontend.Services
{
    /// <summary>
    /// Creates a new view model for each page, giving its constructor the services it takes.
    /// </summary>
    public class ViewModelProvider : IViewModelProvider
    {
        private readonly object[] _services;

        public ViewModelProvider(IEventAggregator events, IAppOrchestrator appOrchestrator, IBurnOrchestrator burnOrchestrator)
        {
            _services = new object[] { events, appOrchestrator, burnOrchestrator };
        }

        public object GetView(Type viewModelType)
        {
            ConstructorInfo constructor = viewModelType.GetConstructors().Single();
            return constructor.Invoke(constructor.GetParameters()
                .Select(parameter => _services.First(parameter.ParameterType.IsInstanceOfType))
                .ToArray());
        }
    }
}

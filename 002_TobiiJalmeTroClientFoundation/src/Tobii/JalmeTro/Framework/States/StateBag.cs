using Tobii.JalmeTro.Common.PropertyBag;

namespace Tobii.JalmeTro.Framework.States
{
    /// <summary>
    /// A dotted path of a state, such as "eyeTracking.state".
    /// </summary>
    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public static explicit operator PropertyPath(string path)
        {
            return new PropertyPath(path);
        }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>
    /// A state: its path and its data.
    /// </summary>
    public interface IStateBag
    {
        PropertyPath StatePath { get; }

        IPropertyBag Data { get; }
    }

    public class StateBag : IStateBag
    {
        public StateBag(PropertyPath statePath, IPropertyBag data)
        {
            StatePath = statePath;
            Data = data;
        }

        public PropertyPath StatePath { get; private set; }

        public IPropertyBag Data { get; private set; }
    }
}

using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Foundation
{
    /// <summary>
    /// A behavior in memory. Its parameters are properties named as the fields of the client's
    /// parameter structs, so that copying it into a snapshot carries them.
    /// </summary>
    public class Behavior : MutablePropertyBag, IBehavior
    {
        protected Behavior(BehaviorType behaviorType)
        {
            BehaviorType = behaviorType;
        }

        public static Behavior Create(BehaviorType behaviorType)
        {
            return new Behavior(behaviorType);
        }

        public BehaviorType BehaviorType { get; private set; }

        /// <summary>
        /// The bag under "Data", or null.
        /// </summary>
        public IPropertyBag Data
        {
            get
            {
                IProperty property;
                return TryGetProperty("Data", out property) ? property.Value as IPropertyBag : null;
            }
        }
    }

    public static class GazePointDataBehavior
    {
        public static Behavior Create(GazePointDataMode mode)
        {
            Behavior behavior = Behavior.Create(BehaviorType.GazePointData);
            behavior.SetPropertyValue("GazePointDataMode", mode);
            return behavior;
        }
    }

    public static class FixationDataBehavior
    {
        public static Behavior Create(FixationDataMode mode)
        {
            Behavior behavior = Behavior.Create(BehaviorType.FixationData);
            behavior.SetPropertyValue("FixationDataMode", mode);
            return behavior;
        }
    }

    public static class ActivatableBehavior
    {
        /// <summary>
        /// An activatable behavior, with an empty bag under "Data" for the element's settings.
        /// </summary>
        public static Behavior Create(bool isTentativeFocusEnabled, bool isSmallItemDetectionEnabled)
        {
            Behavior behavior = Behavior.Create(BehaviorType.Activatable);
            behavior.SetPropertyValue("EnableTentativeFocus", isTentativeFocusEnabled);
            behavior.SetPropertyValue("EnableSmallItemDetection", isSmallItemDetectionEnabled);
            behavior.SetPropertyValue("Data", new MutablePropertyBag());
            return behavior;
        }
    }

    public static class GazeAwareBehavior
    {
        public static Behavior Create(GazeAwareMode mode, double delayTime)
        {
            Behavior behavior = Behavior.Create(BehaviorType.GazeAware);
            behavior.SetPropertyValue("GazeAwareMode", mode);
            behavior.SetPropertyValue("DelayTime", delayTime);
            return behavior;
        }
    }
}

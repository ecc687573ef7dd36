/*
 * Named levels of visual feedback, from none through discreet to distinct.
 */
namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    public enum VisualFeedbackType
    {
        None,
        Discreet,
        Distinct
    }
}
